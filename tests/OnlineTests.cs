/*
 * Plays an online match between this test process and a second process running the host program,
 * fed text commands on standard input. Both copies point at a relay on a free local port. The two
 * copies are stepped in turns so neither runs ahead of the other. The test checks matching, how
 * inputs wait for acknowledgement, and that both sides report opposite results.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using LineWars.UI;
using LineWars.View;
using TMPro;
using UnityEngine;
using Xunit;

namespace LineWars.Tests
{
    public class OnlineTests
    {
        /// <summary>A second copy of the game: the host program in its own process, fed commands.</summary>
        private sealed class OtherCopy : IDisposable
        {
            private readonly Process _process;
            /// <summary>
            /// This counter makes each Run's marker unique.
            /// </summary>
            private int _marks;

            public OtherCopy(string data)
            {
                var info = new ProcessStartInfo("dotnet", typeof(Host.Program).Assembly.Location)
                {
                    RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false
                };
                // The child reads its data folder from an environment variable and copies the
                // relay address from this process, so the relay variable must be set before an
                // OtherCopy is created.
                info.Environment["LINEWARS_DATA"] = data;
                info.Environment["LINEWARS_PHOTON"] = Environment.GetEnvironmentVariable("LINEWARS_PHOTON");
                _process = Process.Start(info);
            }

            /// <summary>Runs the commands and returns what they printed.</summary>
            public List<string> Run(params string[] commands)
            {
                var mark = "mark" + ++_marks;
                foreach (var command in commands) _process.StandardInput.WriteLine(command);
                // The marker click is sent last; the loop reads until the line naming the marker,
                // so the output holds only what these commands printed.
                _process.StandardInput.WriteLine("click " + mark);
                var output = new List<string>();
                // A null line, which comes when the stream closes, also ends the loop.
                for (var line = _process.StandardOutput.ReadLine(); line != null && !line.Contains(mark); line = _process.StandardOutput.ReadLine())
                {
                    // The marker's own message is followed by its stack, which is left out.
                    if (!line.StartsWith("   at ")) output.Add(line);
                }
                return output;
            }

            public void Dispose()
            {
                _process.Kill();
                _process.Dispose();
            }
        }

        [Fact]
        public void TwoCopiesMatchedOverTheRelayPlayToTheSameEnd()
        {
            // Binding port 0 gets a free port, which is released again before the relay address is
            // set to it.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            Environment.SetEnvironmentVariable("LINEWARS_PHOTON", "localhost:" + ((IPEndPoint)free.LocalEndpoint).Port);
            free.Stop();

            var prefs = Scene.Veteran("Peasant", "Peasant", "Peasant", "Peasant", "Peasant", "Mage", "Mage");
            prefs.PlayerName = "Bob";
            // The first Start's data folder goes to the other copy; the second Start sets up this
            // process's own player.
            var otherData = Scene.Start(prefs);
            Scene.Start(Scene.Veteran("Militia", "Militia", "Militia", "Militia", "Bowman", "Bowman", "Bowman"));
            using var other = new OtherCopy(otherData);

            // This copy is first and listens; the other connects. Each runs only when told.
            void Both(int turns)
            {
                for (var i = 0; i < turns; i++)
                {
                    Scene.Run("frames 5");
                    // The sleeps give network messages time to arrive between turns.
                    Thread.Sleep(20);
                    other.Run("frames 5");
                    Thread.Sleep(20);
                }
            }
            Scene.Run("frames 30", "click OnlineGame", "frames 5");
            other.Run("frames 30", "click OnlineGame", "frames 5");
            Both(20);
            Assert.IsType<NetworkGame>(Game.Current);
            // The other copy must show this copy's player as its enemy.
            Assert.Contains(other.Run("print NetworkBattleWindow"), l => l.EndsWith("enemyName: Player"));

            // Our first input reaches its frame before its ack comes; the second waits for its own.
            Scene.Run("click PlayerHand/Card(Clone)#0", "frames 3", "click Line0", "frames 12", "click PlayerHand/Card(Clone)#1", "frames 3", "click Line0");
            Thread.Sleep(20);
            Both(12);
            // Both of our inputs must be recorded as real, non-visual inputs for our side.
            Assert.Equal(2, Game.Current.Simulation.Record.Inputs.Count(i => !i.IsVisualOnly && i.Side == Game.Current.PlayerSide));

            for (var k = 0; k < 8; k++)
            {
                // For eight rounds, both copies play their first and second cards in turn on lane
                // 0.
                Scene.Run($"click PlayerHand/Card(Clone)#{k % 2}", "frames 3", "click Line0");
                Thread.Sleep(20);
                other.Run($"click PlayerHand/Card(Clone)#{k % 2}", "frames 3", "click Line0");
                Both(12);
            }
            Both(60);

            Assert.False(Game.Current.Simulation.IsActive);
            var ours = Window.Get<NetworkEndSessionWindow>().GetComponentInChildren<TMP_Text>().text;
            var theirs = other.Run("print NetworkEndSessionWindow/messageText");
            // The text after ": " in the printed line is the other copy's message, and it must be
            // the opposite of our own result.
            Assert.Equal(ours == "Victory!" ? "Defeat" : "Victory!", theirs[0].Substring(theirs[0].IndexOf(": ") + 2));
            PhotonNetwork.Disconnect();
        }
    }
}
