/*
 * Tests game behaviours that a GameBehaviorManager loads from the assembly holding LeagueBehavior.
 * Each test builds fake install folders under its own temp root and drives them through
 * ProcessStarted, Update and ProcessExited. Write creates a file with an optional modification
 * time, League lays out a League install, and WaitFor polls for effects that arrive later through
 * file events. The tests then check the in-game name, region, identities and avatar URL the
 * behaviour reports.
 */
using System;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Threading;
using Dratavo.Companion.Games;
using Dratavo.Radium.Overlay;
using Dratavo.Radium.Overlay.Hooking;
using Xunit;

namespace Dratavo.Tests.Games
{
    // The behaviours composed by the host's GameBehaviorManager from 008's exports and fed the game's process and file events,
    // on install folders made here (backslash paths: run with MONO_IOMAP=all).
    public class GameBehaviorTests : IDisposable
    {
        /// <summary>
        /// A new GUID per instance keeps the roots of different tests apart.
        /// </summary>
        readonly string root = Path.Combine(Path.GetTempPath(), "dratavo-games-" + Guid.NewGuid().ToString("N"));
        readonly GameBehaviorManager host = new GameBehaviorManager();

        public GameBehaviorTests()
        {
            host.Load(new AssemblyCatalog(typeof(LeagueBehavior).Assembly));
        }

        public void Dispose()
        {
            // A missing root throws DirectoryNotFoundException, which is an IOException, so tests
            // that never create the root pass Dispose.
            try { Directory.Delete(root, true); } catch (IOException) { }
        }

        /// <summary>
        /// Only GameID is set on the config; the exe path may be null.
        /// </summary>
        static ProcessEventArgs Process(int gameID, string exe, string install) => new ProcessEventArgs(new ProcessConfig { GameID = gameID }, exe, install);

        static string Write(string path, string text, DateTime? writtenUtc = null)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            if (writtenUtc != null)
                File.SetLastWriteTimeUtc(path, writtenUtc.Value);
            return path;
        }

        // A League install: <install>/Game with the client, its last-login file, "RCS Data/lol.cfg" and the login logs.
        string League(string install, string config, params string[] logs)
        {
            string game = Path.Combine(install, "Game");
            Write(Path.Combine(game, "LolClient.exe"), "");
            // The last-login file is dated an hour back.
            Write(Path.Combine(game, "lol.launcher.lastMod.properties"), "", DateTime.UtcNow.AddHours(-1));
            Write(Path.Combine(game, "RCS Data", "lol.cfg"), config);
            foreach (string log in logs)
                Write(Path.Combine(game, "logs", log), "");
            return game;
        }

        static void WaitFor(Func<bool> condition)
        {
            // Polls at most 100 times with 100 ms sleeps, about 10 s. A timeout returns silently
            // and leaves the failure to the following assert.
            for (int i = 0; i < 100 && !condition(); i++)
                Thread.Sleep(100);
        }

        [Fact]
        public void League_FindsInstallAndReportsPlayerFromLoginLogs()
        {
            string install = Path.Combine(root, "League");
            string game = League(install, "region=euw\n", "Some%20Player.log", "error_log.log");
            // Old.log is a day old. Together with error_log.log, it is expected not to give the
            // name; only "Some%20Player.log" does, decoded as "Some Player".
            Write(Path.Combine(game, "logs", "Old.log"), "", DateTime.UtcNow.AddDays(-1));
            var league = host[341];
            int changes = 0;
            league.Changed += (s, e) => changes++;

            // The exe lies outside the install, so the behaviour has to work from the install
            // folder.
            host.ProcessStarted(Process(341, "/elsewhere/launcher.exe", install));

            Assert.Equal("Some Player", league.InGameName);
            Assert.Equal("EUW", league.InGameRegion);
            // The start is expected to raise Changed exactly once.
            Assert.Equal(1, changes);
            Assert.Equal(new[] { "Some Player" }, league.Identities.Select(i => i.Name));
            // The preferred URL is expected back unchanged.
            Assert.Equal("preferred", league.GetAccountAvatarUrl("preferred"));

            // A new login log in the install folder reaches the behaviour as a file event.
            Write(Path.Combine(game, "logs", "Next.log"), "");
            // The new log reaches the behaviour through a file event, not synchronously, so the
            // test polls.
            WaitFor(() => league.InGameName == "Next");
            Assert.Equal("Next", league.InGameName);
            Assert.Equal(true, league.Identities.Single(i => i.Name == "Next").IsPlaying);
        }

        [Theory]
        [InlineData("Riot", "region=NA\n", "NORTH_AMERICA")]
        [InlineData("Games", "", "GARENA")]
        public void League_NorthAmericaOrNoRegionIsGarenaWhenInstalledUnderGames(string folder, string config, string region)
        {
            string install = Path.Combine(root, folder, "League");
            League(install, config, "Player.log");

            host.ProcessStarted(Process(341, null, install));

            Assert.Equal(region, host[341].InGameRegion);
        }

        [Fact]
        public void Diablo_FindsRegionAndFollowsTickerLog()
        {
            string install = Path.Combine(root, "Diablo III");
            // The region is read from preferredLocale, "enGB", in the install's
            // .battle.net/.build.info.
            Write(Path.Combine(install, ".battle.net", ".build.info"), "{\"Installer\":{\"preferredLocale\":\"enGB\"}}");
            // The name comes from the "Handling new player:" line, not from the later
            // DungeonSynchronize line.
            string log = Write(Path.Combine(install, "d3.ticker.log"), "1 Handling new player: Hero#1234\n2 --- Starting DungeonSynchronize for actor [Wizard].\n");
            var diablo = host[414];

            host.ProcessStarted(Process(414, Path.Combine(install, "Diablo III.exe"), install));

            Assert.Equal("Hero#1234", diablo.InGameName);
            Assert.Equal("enGB", diablo.InGameRegion);

            // Only whole lines added since the last read count.
            File.AppendAllText(log, "3 Handling new player: Other#99\n4 Handling new player: Half");
            // "Half" has no line end, so Other#99 is expected as the last whole new line.
            WaitFor(() => diablo.InGameName != "Hero#1234");
            Assert.Equal("Other#99", diablo.InGameName);
        }

        [Fact]
        public void MissingInstallFolder_IsHandledWithoutIdentity()
        {
            string missing = Path.Combine(root, "missing");
            // Each id runs the full start, update and exit cycle on a folder that does not exist.
            foreach (int gameID in new[] { 341, 414, 1 })
            {
                var e = Process(gameID, null, missing);
                host.ProcessStarted(e);
                host.Update();
                host.ProcessExited(e);
                Assert.Null(host[gameID].InGameName);
                Assert.Empty(host[gameID].Identities);
            }
            // The avatar URL still passes through unchanged after the cycle.
            Assert.Equal("preferred", host[341].GetAccountAvatarUrl("preferred"));
        }
    }
}
