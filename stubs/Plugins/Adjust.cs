// Stand-in for the Adjust attribution SDK for Unity: records the push token it is given.
namespace com.adjust.sdk
{
	public class Adjust
	{
		public static string DeviceToken;
		public static void setDeviceToken(string deviceToken) { DeviceToken = deviceToken; }
	}
}
