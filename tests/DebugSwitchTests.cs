/*
 * Checks SOLNOTECDebugSwitch, which is turned on by a flag file, by its constructor value or by a
 * polled alsoOn callback, and reports each change through onChanged. Each test builds a switch
 * over this test assembly and calls Start. It then creates or deletes a flag file and waits for
 * the switch to react. The flag files are shared by the whole process, so each test that writes
 * one deletes it again in finally, and the collection runs without parallel tests.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using SOLNOTEC.License;
using Xunit;

namespace SOLNOTEC.Tests
{
    // The engineering flag is shared by every switch in the process, so these tests run alone.
    [CollectionDefinition("debug flags", DisableParallelization = true)]
    public class DebugFlagsCollection { }

    [Collection("debug flags")]
    public class DebugSwitchTests
    {
        /// <summary>
        /// The switch is given the test assembly, so its non-engineering flag file is named after
        /// this assembly.
        /// </summary>
        private static readonly Assembly Driver = typeof(DebugSwitchTests).Assembly;

        /// <summary>
        /// The flag file's path under the application base directory ends in R.engineering when
        /// engineering is true, otherwise in the driver assembly's simple name.
        /// </summary>
        private static string FlagFile(bool engineering)
        {
            return Path.Combine(AppContext.BaseDirectory, R.debug, engineering ? R.engineering : Driver.GetName().Name);
        }

        // Either file flag turns the switch on and, removed, off again; a flag already
        // there at Start counts; each change is reported once.
        [Theory]
        [InlineData(false, false)]
        [InlineData(true, false)]
        [InlineData(false, true)]
        public void FlagTurnsSwitchOnAndOff(bool engineering, bool setBeforeStart)
        {
            string flag = FlagFile(engineering);
            ConcurrentQueue<bool> changes = new ConcurrentQueue<bool>();
            try
            {
                using (SOLNOTECDebugSwitch s = new SOLNOTECDebugSwitch(Driver, "test", false) { onChanged = changes.Enqueue })
                {
                    // With setBeforeStart the flag exists before Start, so Start itself must find
                    // it. The directory is created first because File.WriteAllText throws if it is
                    // missing.
                    if (setBeforeStart)
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(flag));
                        File.WriteAllText(flag, string.Empty);
                    }
                    s.Start();
                    if (setBeforeStart)
                        Assert.True(s.isOn);
                    else
                    {
                        Assert.False(s.isOn);
                        File.WriteAllText(flag, string.Empty);
                    }
                    // The switch reacts to files asynchronously, so the test waits rather than
                    // asserting at once. Whichever way the flag appeared, exactly one change is
                    // reported and the switch is on.
                    Assert.True(PlatformHost.WaitFor(() => changes.Count == 1 && s.isOn));
                    File.Delete(flag);
                    Assert.True(PlatformHost.WaitFor(() => changes.Count == 2));
                    Assert.False(s.isOn);
                    // The reported changes keep their order, on and then off.
                    Assert.Equal(new[] { true, false }, changes.ToArray());
                }
            }
            finally
            {
                File.Delete(flag);
            }
        }

        // On from the start, or by the polled alsoOn (its first poll runs at Start); a flag
        // coming and going then changes nothing and reports nothing.
        [Theory]
        [InlineData(true, false)]
        [InlineData(false, true)]
        public void StaysOnWhileAFlagComesAndGoes(bool atStart, bool alsoOn)
        {
            string flag = FlagFile(false);
            ConcurrentQueue<bool> changes = new ConcurrentQueue<bool>();
            // Counts console messages equal to R.SOLNOTECDebugSwitch_Process. These show that a
            // flag change was handled even when isOn does not change.
            int processed = 0;
            try
            {
                using (SOLNOTECDebugSwitch s = new SOLNOTECDebugSwitch(Driver, "test", atStart)
                {
                    onChanged = changes.Enqueue,
                    alsoOn = alsoOn ? () => true : null,
                    onConsole = m => { if (m == R.SOLNOTECDebugSwitch_Process) Interlocked.Increment(ref processed); }
                })
                {
                    // Before Start only the constructor value counts, because alsoOn has not yet
                    // been polled.
                    Assert.Equal(atStart, s.isOn);
                    s.Start();
                    Assert.True(s.isOn);
                    // Counting from after Start, each file change must add exactly one processed
                    // message.
                    int before = processed;
                    File.WriteAllText(flag, string.Empty);
                    Assert.True(PlatformHost.WaitFor(() => processed == before + 1));
                    File.Delete(flag);
                    Assert.True(PlatformHost.WaitFor(() => processed == before + 2));
                    Assert.True(s.isOn);
                    // Only the alsoOn case reports a change, the true from Start's first poll; a
                    // switch that is on from construction reports nothing.
                    Assert.Equal(atStart ? new bool[0] : new[] { true }, changes.ToArray());
                }
            }
            finally
            {
                File.Delete(flag);
            }
        }

        // An alsoOn that throws is reported and counts as off.
        [Fact]
        public void ThrowingAlsoOnIsReportedAndCountsAsOff()
        {
            string area = null;
            using (SOLNOTECDebugSwitch s = new SOLNOTECDebugSwitch(Driver, "test", false)
            {
                alsoOn = () => throw new InvalidOperationException(),
                onException = (a, e) => area = a
            })
            {
                // Start's first poll calls alsoOn, which throws. The switch stays off, and
                // onException receives R.SOLNOTECDebugSwitch_alsoOn as the area.
                s.Start();
                Assert.False(s.isOn);
                Assert.Equal(R.SOLNOTECDebugSwitch_alsoOn, area);
            }
        }
    }
}
