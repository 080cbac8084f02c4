using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;
using Xunit;

public class OnlineTests
{
    // A second game: the host program (built next to the test assembly) in its own process, with its own Steam user,
    // driven through its standard input. It is always killed at the end.
    sealed class OtherGame : IDisposable
    {
        readonly Process process;
        readonly StringBuilder output = new StringBuilder();

        public OtherGame(IDictionary<string, string> settings, params string[] args)
        {
            // Under the dotnet host the same executable is reused; otherwise "dotnet" is looked up
            // on the path.
            var dotnet = Path.GetFileNameWithoutExtension(Environment.ProcessPath) == "dotnet" ? Environment.ProcessPath : "dotnet";
            var start = new ProcessStartInfo(dotnet)
            {
                RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
                UseShellExecute = false, WorkingDirectory = Environment.CurrentDirectory,
            };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "WanbaWarriors.dll"));
            foreach (var a in args) start.ArgumentList.Add(a);
            foreach (var s in settings) start.Environment[s.Key] = s.Value;
            // A fresh data folder per run, so the other game's saved prefs never mix with this
            // game's or an earlier run's.
            start.Environment["WANBA_PERSISTENT_DATA"] = Path.Combine(Path.GetTempPath(), "wanba-tests-" + Guid.NewGuid().ToString("N"));
            process = Process.Start(start);
            // The handlers run on other threads, so every read and write of the buffer takes the
            // same lock.
            process.OutputDataReceived += (sender, e) => { lock (output) output.AppendLine(e.Data); };
            process.ErrorDataReceived += (sender, e) => { lock (output) output.AppendLine(e.Data); };
            // Reading starts only after both handlers are attached, so no early line is lost.
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
        }

        public string Output { get { lock (output) return output.ToString(); } }

        public void Send(params string[] lines)
        {
            foreach (var line in lines) process.StandardInput.WriteLine(line);
            process.StandardInput.Flush();
        }

        public bool WaitFor(string text, int seconds)
        {
            var watch = Stopwatch.StartNew();
            // The wait stops early if the process has exited. The check after the loop still
            // catches text that came in the last moment or before the exit.
            while (watch.Elapsed.TotalSeconds < seconds && !process.HasExited)
            {
                if (Output.Contains(text)) return true;
                System.Threading.Thread.Sleep(20);
            }
            return Output.Contains(text);
        }

        // Returns once the other game has run every command sent so far (its screen, which always shows the HUD, is out).
        public void Sync()
        {
            // The count is taken before sending, so the wait is for one screen more than already
            // printed. After 60 s, or if the process exits, it returns without one.
            int screens = Screens() + 1;
            Send("screen");
            var watch = Stopwatch.StartNew();
            while (Screens() < screens && watch.Elapsed.TotalSeconds < 60 && !process.HasExited) System.Threading.Thread.Sleep(5);
        }

        int Screens()
        {
            lock (output)
            {
                int n = 0;
                // Each screen dump has one line starting with the HUD canvas name, so lines
                // counted equal screens printed.
                foreach (var line in output.ToString().Split('\n')) if (line.StartsWith("BattleHudCanvas")) n++;
                return n;
            }
        }

        public void Kill()
        {
            // Kill(true) also ends the process's child processes. The wait is capped at 10 s.
            if (!process.HasExited) process.Kill(true);
            process.WaitForExit(10000);
        }

        public void Dispose()
        {
            // Kill can throw once the process is gone; this is ignored so the handle is still
            // disposed.
            try { Kill(); } catch (InvalidOperationException) { }
            process.Dispose();
        }
    }

    // The Steam stand-in's settings for one run: a lobby folder and UDP ports of its own. This game takes user 2; the
    // settings are cleared, the game reset and the folder removed at the end.
    sealed class SteamSettings : IDisposable
    {
        readonly string lobbies = Path.Combine(Path.GetTempPath(), "wanba-lobbies-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Random port base in 20000–49999, so runs side by side don't share ports.
        /// </summary>
        readonly int portBase = 20000 + new System.Random().Next(30000);

        public Dictionary<string, string> For(int user, string name)
        {
            return new Dictionary<string, string>
            {
                { "WANBA_STEAM_USER_ID", user.ToString() }, { "WANBA_STEAM_NAME", name },
                { "WANBA_STEAM_LOBBY_DIR", lobbies }, { "WANBA_STEAM_PORT_BASE", portBase.ToString() },
            };
        }

        public void BootThisGameAs(string name)
        {
            foreach (var s in For(2, name)) Environment.SetEnvironmentVariable(s.Key, s.Value);
            TestGame.Boot();
            Engine.RunFrames(400);
        }

        public void Dispose()
        {
            // Only the keys are used here, to clear every variable For sets.
            foreach (var s in For(2, "")) Environment.SetEnvironmentVariable(s.Key, null);
            Engine.Reset();
            // A folder still held open may fail to delete; that is ignored.
            try { Directory.Delete(lobbies, true); } catch (IOException) { }
        }
    }

    // From boot to QuickMatch (the carousel opens on VersusFree; QuickMatch is four down), past the network notice.
    static readonly string[] ToQuickMatch = { "400", "F", "20", "S", "20", "S", "20", "S", "20", "S", "20", "F", "300" };

    // Both games run one frame at a time, side by side, until the condition holds (or the frames run out). Every 30
    // frames this one waits for the other to catch up (its screen printed), so neither sees the other time out.
    static bool RunBoth(OtherGame other, int frames, Func<bool> until)
    {
        // Each step sends "1" so the other game runs one frame, then this game runs one.
        for (int i = 0; i < frames && !until(); i++)
        {
            other.Send("1");
            Engine.Step();
            // i % 30 == 29: a sync after every 30th frame.
            if (i % 30 == 29) other.Sync();
        }
        return until();
    }

    static bool RunUntil(int frames, Func<bool> until)
    {
        for (int i = 0; i < frames && !until(); i++) Engine.Step();
        return until();
    }

    [Fact]
    public void QuickMatchMeetsInSelectThenAPeerThatStopsAnsweringRestartsTheGameOnce()
    {
        using (var steam = new SteamSettings())
        using (var host = new OtherGame(steam.For(1, "Hostess")))
        {
            // The first to look finds no lobby: it makes a public one and waits (OnlineServer, left).
            host.Send("400", "F", "20", "S", "20", "S", "20", "S", "20", "S", "20", "F", "300", "Space", "30");
            steam.BootThisGameAs("Guest");
            TestGame.Press(20, KeyCode.F);
            for (int i = 0; i < 4; i++) TestGame.Press(20, KeyCode.S);
            TestGame.Press(300, KeyCode.F);
            // The host must be waiting in its lobby before this game searches, or both would make
            // a lobby.
            Assert.True(host.WaitFor("QuickMatch_Co : wait", 120), host.Output);

            // This game finds that lobby and joins it (OnlineClient, right); Hello/HelloBack, then both enter select.
            TestGame.Press(0, KeyCode.Space);
            var hud = garterexHUDManager.Instance;
            var right = garterexGame.PlayerRight;
            Assert.True(RunBoth(host, 1500, () => garterexGame.Instance.IsInSelect() && right.CurrentState == garterexPlayer.State.PickSelect
                                                    && UnityEngine.Object.FindObjectOfType<garterexSelectorInputer_Hands>() != null
                                                    && hud.LeftPing.text.EndsWith("ms ")), host.Output);
            Assert.Equal(GameModeType.OnlineClient, garterexBoot.CurrentGameModeType);
            Assert.Equal("Hostess", hud.LeftPlayer.text);
            Assert.Equal("Guest", hud.RightPlayer.text);

            // This player's pick goes to the host, whose selector event comes back: the right team has cell 5.
            Input.Press(KeyCode.F);
            Assert.True(RunBoth(host, 300, () => { List<garterexSelector.SelectResult> r; right.GetSelectResults(out r); return r.Count == 1; }));
            List<garterexSelector.SelectResult> picked;
            right.GetSelectResults(out picked);
            Assert.Equal(5, picked[0].PawnTypeId);
            host.Send("screen");
            // The host's own screen shows the guest's name, so the names went both ways.
            Assert.True(host.WaitFor("ui text RightPlayer: Guest", 30), host.Output);
            Assert.Contains("SelectView", host.Output);

            // The host stops answering: past 2 s the HUD shows the time-out, past 8 s the game restarts to the menu, once.
            host.Kill();
            // 300 frames to show the time-out, then 600 more for the restart.
            Assert.True(RunUntil(300, () => hud.LeftPing.text.StartsWith("time out")));
            // Instance is checked for null, since it may be gone while the game restarts.
            Assert.True(RunUntil(600, () => garterexGame.Instance != null && garterexGame.Instance.MenuView.gameObject.activeInHierarchy));
            var game = garterexGame.Instance;
            // After 120 frames more the instance is the same one, so the restart came only once.
            Engine.RunFrames(120);
            Assert.Same(game, garterexGame.Instance);
            Assert.False(garterexMultiPlatformManager.HasP2pSession());
            Assert.Equal(0, Engine.ExceptionCount);
        }
    }

    [Fact]
    public void InviteFriendWaitsInAPrivateLobbyThatTheOtherGameJoinsWithConnectLobby()
    {
        using (var steam = new SteamSettings())
        {
            // InviteFriend (three down from VersusFree): past the notice, a private lobby with this game's version.
            steam.BootThisGameAs("Inviter");
            TestGame.Press(20, KeyCode.F);
            for (int i = 0; i < 3; i++) TestGame.Press(20, KeyCode.S);
            TestGame.Press(300, KeyCode.F);
            TestGame.Press(30, KeyCode.Space);
            var lobby = garterexSteamWrapper.LobbyId;
            Assert.True(lobby.IsValid());
            // The lobby carries this game's version under "version".
            Assert.Equal(Application.version, Steamworks.SteamMatchmaking.GetLobbyData(lobby, "version"));
            Assert.True(garterexGame.Instance.LobbyView.WaitingForFriend.activeInHierarchy);

            // The friend starts the game with +connect_lobby <id>: it skips the menu, accepts (OnlineClient, right).
            using (var friend = new OtherGame(steam.For(1, "Friend"), "+connect_lobby", lobby.ToString()))
            {
                friend.Send("400");
                // 120 s, since the friend's program boots in its own process.
                Assert.True(friend.WaitFor("garterexBoot.CurrentMenuIndex : AcceptInvitation", 120), friend.Output);
                var hud = garterexHUDManager.Instance;
                Assert.True(RunBoth(friend, 1500, () => garterexGame.Instance.IsInSelect() && garterexGame.PlayerRight.CurrentState == garterexPlayer.State.PickSelect
                                                          && hud.RightPing.text.EndsWith("ms ")), friend.Output);
                // The inviter made the lobby, so it is the server; the friend is the client.
                Assert.Equal(GameModeType.OnlineServer, garterexBoot.CurrentGameModeType);
                Assert.Equal("Inviter", hud.LeftPlayer.text);
                Assert.Equal("Friend", hud.RightPlayer.text);
                friend.Send("screen");
                Assert.True(friend.WaitFor("ui text LeftPlayer: Inviter", 30), friend.Output);
                Assert.Contains("garterexBoot.CurrentGameModeType : OnlineClient", friend.Output);
                Assert.Equal(0, Engine.ExceptionCount);
            }
        }
    }

    [Fact]
    public void TheClientPutsTheFightersWhereTheHostsSnapshotSays()
    {
        // A local battle stands in for the host: its world message is taken as the host's world server takes it.
        TestGame.StartVersusFree();
        Engine.RunFrames(200);
        var left = p2pNetEntityManager.GetPawnByCanonicalIndex(0);
        var right = p2pNetEntityManager.GetPawnByCanonicalIndex(2);
        Assert.True(left.IsBattleAlive && right.IsBattleAlive);
        var world = new BattleWorldMessage
        {
            pawn1 = P2p.PawnSnapshot.Capture(p2pNetEntityManager.GetLeftFirstPawn()),
            pawn2 = P2p.PawnSnapshot.Capture(p2pNetEntityManager.GetLeftSecondPawn()),
            pawn3 = P2p.PawnSnapshot.Capture(p2pNetEntityManager.GetRightFirstPawn()),
            pawn4 = P2p.PawnSnapshot.Capture(p2pNetEntityManager.GetRightSecondPawn()),
            wanGod = WanGodSnapshot.FromWanGod(p2pNetEntityManager.GetWanGod()),
        };

        // This game turns client (it no longer simulates); its fighters are elsewhere when the host's message comes in.
        garterexBoot.CurrentGameModeType = GameModeType.OnlineClient;
        p2pWorldClient.Create();
        left.transform.position += new Vector3(4f, 3f, 0f);
        right.transform.position += new Vector3(-4f, 3f, 0f);
        // 1UL is given as the sender id.
        garterexMessageReceiver.Instance.Receive(P2p.Utility.ToBytes<BattleWorldMessage>(world), 1UL);
        Engine.RunFrames(2);

        Assert.Equal((Vector3)world.pawn1.AliveSnapshot.Position, left.transform.position);
        Assert.Equal((Vector3)world.pawn3.AliveSnapshot.Position, right.transform.position);

        // The next battle starts (as the select state starts it): until the host sends, the last battle's snapshot stays out.
        p2pWorldClient.Instance.StartBattleClient();
        left.transform.position += new Vector3(4f, 3f, 0f);
        var moved = left.transform.position;
        Engine.RunFrames(2);
        Assert.Equal(moved, left.transform.position);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void TheWorldServerRecordsForItsPushOnlyTheLastFramesInputs()
    {
        // Local play runs every select and battle frame without a push: what waits for the next push is one frame's two inputs.
        TestGame.StartVersusFree();
        Engine.RunFrames(200);
        // Both queues, by their private field names: one holds selector inputs and one holds pawn
        // inputs.
        foreach (var queue in new[] { "_bufferedSelectorInputListOrderByFrame", "_bufferedPawnInputListOrderByFrame" })
            Assert.Equal(2, ((System.Collections.ICollection)typeof(p2pWorldServerEventHub)
                .GetField(queue, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(p2pWorldServerEventHub.Instance)).Count);
        Assert.Equal(0, Engine.ExceptionCount);
    }
}
