using UnityEngine;
using System;

/// <summary>
/// Shared engine constants. Several names share the value 0, so comparisons cannot tell UNKNOWN,
/// NONE, FAIL and OFF apart.
/// </summary>
public class E_ENGINE_COMMON : System.Object
{
    /// <summary>
    /// 不存在
    /// </summary>
    public const int UNKNOWN = 0;

    /// <summary>
    /// 无
    /// </summary>
    public const int NONE = 0;

    /// <summary>
    /// 成功
    /// </summary>
    public const int SUCCEED = 1;

    /// <summary>
    /// 失败
    /// </summary>
    public const int FAIL = 0;

    /// <summary>
    /// 二进制标识(开)
    /// </summary>
    public const int ON = 1;

    /// <summary>
    /// 二进制标识(关)
    /// </summary>
    public const int OFF = 0;

    /// <summary>
    /// 数字
    /// </summary>
    public const int ZERO = 0;
    public const int ONE = 1;
    public const int NEGATIVE_ONE = -1;
    public const int TWO = 2;

    /// <summary>
    /// APP MODE 默认开发模式
    /// </summary>
    public const int APP_MODE_DEVELOP = 1;

    /// <summary>
    /// APP MODE 默认发布模式
    /// </summary>
    public const int APP_MODE_RELEASE = 2;

    public const int SCREEN_TYPE_IPHONE4 = 1;
    public const int SCREEN_TYPE_IPHONE5 = 2;
    public const int SCREEN_TYPE_IPAD = 3;

    /// <summary>
    /// IPHONE4比例
    /// </summary>
    public const float SCREEN_RATIO_IPHONE4 = 1.5f;

    /// <summary>
    /// IPHONE5比例
    /// </summary>
    public const float SCREEN_RATIO_IPHONE5 = 1.775f;

    /// <summary>
    /// IPAD比例
    /// </summary>
    public const float SCREEN_RATIO_IPAD = 1.333f;

    /// <summary>
    /// IPAD 与 IPHONE 比例
    /// </summary>
    public const float SCREEN_RATIO_IPAD_IPHONE4 = 1.4165f;

    /// <summary>
    /// IPHONE4 与 IPHONE5 比例
    /// </summary>
    public const float SCREEN_RATIO_IPHONE4_IPHONE5 = 1.6375f;

    /// <summary>
    /// IPHONE5宽度
    /// </summary>
    public const int SCREEN_WIDTH_IPHONE5 = 640;

    /// <summary>
    /// IPHONE4宽度
    /// </summary>
    public const int SCREEN_WIDTH_IPHONE4 = 640;

    /// <summary>
    /// IPAD宽度
    /// </summary>
    public const int SCREEN_WIDTH_IPAD = 768;

    /// <summary>
    /// IPHONE5高度
    /// </summary>
    public const int SCREEN_HEIGHT_IPHONE5 = 1136;

    /// <summary>
    /// IPHONE4高度
    /// </summary>
    public const int SCREEN_HEIGHT_IPHONE4 = 960;

    /// <summary>
    /// IPAD高度
    /// </summary>
    public const int SCREEN_HEIGHT_IPAD = 1024;

    /// <summary>
    /// 万分比基准
    /// </summary>
    public const int RANDOM_HUNDRED_PERCENT = 10000;

    /// <summary>
    /// 数据扩大
    /// </summary>
    public const float DATA_TO_REAL = 100.0f;
}
