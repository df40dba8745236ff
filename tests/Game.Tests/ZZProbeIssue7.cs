using System.Diagnostics;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
public class ZZProbeIssue7 : GameTest
{
    readonly ITestOutputHelper o; public ZZProbeIssue7(ITestOutputHelper o) { this.o = o; }
    [Fact] public void Probe()
    {
        var sw = Stopwatch.StartNew();
        EngineHost.Run(50); o.WriteLine("empty " + sw.ElapsedMilliseconds); sw.Restart();
        for (int i = 0; i < 6; i++) { var g = new GameObject("z" + i); g.AddComponent<ZombieAttack>(); g.AddComponent<MeshRenderer>(); }
        EngineHost.Run(50); o.WriteLine("zombies " + sw.ElapsedMilliseconds);
    }
}
