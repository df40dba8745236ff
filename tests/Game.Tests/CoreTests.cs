// The event hub and the command framing that every other part rests on.
using System.Collections.Generic;
using NCLogin;
using UnityEngine;
using Xunit;

public class CoreTests : GameTest
{
    /// <summary>
    /// Records every event type it gets, in arrival order, then passes it to Then so a test can act
    /// from inside a handler.
    /// </summary>
    class Receiver : IEventReceiver
    {
        public readonly List<int> Got = new List<int>();
        public System.Action<int> Then = t => { };
        public void OnEvent(GameEvent e) { Got.Add(e.GetEventType()); Then(e.GetEventType()); }
    }

    [Fact]
    public void EventHubSendsAtOncePostsOnTickAndStopsAfterUnregister()
    {
        EventManager hub = EventManager.GetInstance();
        Receiver r = new Receiver();
        hub.RegisterEventReceiver(r, 4242);
        // SendEvent delivers at once, so Got already holds 4242 before any frame is stepped.
        hub.SendEvent(4242);
        Assert.Equal(new[] { 4242 }, r.Got);

        // A posted event is held back: Got still has one entry until a frame runs.
        hub.PostEvent(4242);
        Assert.Single(r.Got);
        UpdatorManager.GetInstance().Initialize();
        EngineHost.Step();
        // One Step delivers the posted 4242, so the count goes from 1 to 2.
        Assert.Equal(2, r.Got.Count);

        // What a handler posts during the tick is sent on the next tick, after the rest of this one.
        hub.RegisterEventReceiver(r, 4243);
        r.Then = t => { if (t == 4243) hub.PostEvent(4242); };
        // Trace: both 4243s arrive this Step, after the earlier two 4242s, and each handler call
        // posts one 4242; the next Step delivers those two, making 6.
        hub.PostEvent(4243); hub.PostEvent(4243);
        EngineHost.Step();
        Assert.Equal(new[] { 4242, 4242, 4243, 4243 }, r.Got);
        EngineHost.Step();
        Assert.Equal(6, r.Got.Count);

        // Once unregistered, neither SendEvent, nor PostEvent followed by a Step, reaches r, so
        // the count stays 6.
        hub.UnRegisterEventReceiver(r, 4242);
        hub.SendEvent(4242);
        hub.PostEvent(4242);
        EngineHost.Step();
        Assert.Equal(6, r.Got.Count);
    }

    [Fact]
    public void CommandRoundTripsThroughPackageBytes()
    {
        LoginPB pb = new LoginPB();
        pb.accountid = "acc";
        pb.thissvrzoneid = 7;
        CommandMessage msg = CommandMessage.NewCommandMessage();
        msg.PutCmd(0x1101);
        msg.PutAction(0x01);
        // Reads on the received message must come in this same order: int, string, protobuf bytes,
        // int.
        msg.WriteInt(-5);
        msg.WriteString("héllo");
        msg.WriteProtobuf(new SLua.ByteArray(Serilizer.Serialize(pb)));
        msg.WriteInt(99);
        CommandPackage sent = new CommandPackage();
        sent.Push(msg);

        CommandPackage got = new CommandPackage();
        // Copies the sent bytes into a fresh package, as the receiving side gets them.
        got.Duplicate(sent.DataBytes(), sent.DataSize());
        Assert.True(got.CheckIntegrity());
        CommandMessage back = CommandMessage.NewCommandMessage();
        Assert.True(got.PopNext(ref back));
        Assert.Equal(0x1101, back.Cmd());
        Assert.Equal(0x01, back.Action());
        Assert.Equal(-5, back.ReadInt());
        Assert.Equal("héllo", back.ReadString());
        LoginPB pbBack = Serilizer.Deserialize<LoginPB>(back.ReadProtoBuf().GetData());
        Assert.Equal("acc", pbBack.accountid);
        Assert.Equal(7, pbBack.thissvrzoneid);
        Assert.Equal(99, back.ReadInt());
        // Only one message was pushed, so a second PopNext returns false.
        Assert.False(got.PopNext(ref back));

        CommandMessage big = CommandMessage.NewCommandMessage();
        big.WriteString(new string('x', 230)); // fits the first buffer, but not with its length
        Assert.Equal(230, big.ReadString().Length);
    }
}
