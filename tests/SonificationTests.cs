/*
 * Plays the pinata game (scene Game5) on one axis with the engine recording its audio, then judges
 * the sound from the recorded samples. Loudness takes the root mean square of half a second of
 * samples. That value is compared across pause, mute, muting by the game, lost focus and the
 * volume setting. Other tests check that the private deltaX changes sign when the slider crosses
 * the target, that a scripted start through Program.Main writes a non-silent WAV file, and that
 * the depth cue sounds once the target is moved from one side to the other.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Tests
{
    public class SonificationTests
    {
        /// <summary>The pinata game on an axis, sound recorded, past the blindfold intro.</summary>
        private static TestGame Start(AxisType axis, params string[] before)
        {
            TestGame game = TestGame.FirstStart();
            game.Run(before);
            game.Play(new PinataRunData { AxisType = axis }, "Game5");
            // Recording starts only after the scene has loaded, and the 2.5 s wait covers the
            // blindfold intro.
            Engine.RecordAudio = true;
            game.Host.Wait(2.5f);
            return game;
        }

        /// <summary>The root mean square of the sound of the next half second.</summary>
        private static double Loudness(TestGame game)
        {
            // This first take throws away everything recorded so far, so only the next half second
            // is measured.
            Engine.TakeAudio();
            game.Host.Wait(0.5f);
            float[] samples = Engine.TakeAudio();
            Assert.True(samples.Length >= AudioSettings.outputSampleRate);
            // Example: the samples 0.1 and -0.1 give a root mean square of 0.1. Silence gives
            // exactly 0.
            return Math.Sqrt(samples.Average(s => (double)s * s));
        }

        private static void Select(TestGame game, float value) =>
            game.Run("choose HorizontalSlider " + ((1 - value) / 2).ToString(CultureInfo.InvariantCulture));

        /// <summary>
        /// Reads SharpDataManager's private deltaX through Build.Get.
        /// </summary>
        private static double DeltaX => Build.Get<double>(UnityEngine.Object.FindObjectOfType<SharpDataManager>(), "deltaX");

        [Fact]
        public void SoundFollowsTheTargetFromEitherSide()
        {
            using TestGame game = Start(AxisType.X);
            Select(game, -1f);
            game.Host.Wait(0.5f);
            double leftDelta = DeltaX;
            Select(game, 1f);
            game.Host.Wait(0.5f);
            // From the two ends of the slider, deltaX must have opposite signs.
            Assert.Equal(-Math.Sign(leftDelta), Math.Sign(DeltaX));
        }

        [Fact]
        public void StartCommandWithAudioWritesThePracticeGamesSoundToAWav()
        {
            // A unique temporary path. The script and the WAV file are named after it.
            string data = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
            string script = data + ".txt", wav = data + ".wav";
            File.WriteAllLines(script, new[]
            {
                "frames 3", "click Save", "click Save", "type Anna", "click Create", "click Practice", "click Confirm",
                "click PinataGamePanel", "wait 0.5", "click PlayPinataGame", "click Start",
                "click Next", "click Next", "click Next", "click Next", "click Start", "wait 6", "quit",
            });
            // The program runs the script headless and must exit with 0.
            Assert.Equal(0, Program.Main(new[] { "--data", data, "--audio", wav, script }));
            Assert.DoesNotContain(Engine.Errors, e => !e.StartsWith("Warning"));
            byte[] bytes = File.ReadAllBytes(wav);
            Assert.Equal("RIFF", System.Text.Encoding.ASCII.GetString(bytes, 0, 4));
            // More than the 44-byte header plus six seconds at the output rate, with 2 bytes per
            // sample and 2 channels. The script waits 6 s after the start.
            Assert.True(bytes.Length > 44 + AudioSettings.outputSampleRate * 2 * 2 * 6);
            // At least one data byte after the header must be non-zero, so the file is not
            // silence.
            Assert.Contains(bytes.Skip(44), b => b != 0);
        }

        [Fact]
        public void SilentWhilePausedMutedMutedByTheGameOrUnfocusedAndLouderWithTheVolume()
        {
            double loud;
            using (TestGame game = Start(AxisType.X))
            {
                loud = Loudness(game);
                // The loudness from the default volume is kept for the volume check further on.
                Assert.True(loud > 1e-3);
                // Escape pauses the game, which must silence the sound.
                game.Run("key Escape", "frames 1");
                Assert.Equal(0, Loudness(game));
                // M mutes and the next M unmutes, so sound must return.
                game.Run("click Resume", "frames 1", "key M");
                Assert.Equal(0, Loudness(game));
                game.Run("key M", "frames 1");
                Assert.True(Loudness(game) > 1e-3);
                game.Run("focus off");
                Assert.Equal(0, Loudness(game));
                // Return pressed after resuming leads to silence as well, which the test name
                // calls muting by the game.
                game.Run("focus on", "click Resume", "frames 1", "key Return", "frames 2");
                Assert.Equal(0, Loudness(game));
            }
            using (TestGame game = Start(AxisType.X, "click Settings", "click Audio", "choose PDVolume 0.3", "click Save"))
            {
                // With PDVolume at 0.3, the sound must be about a third as loud as the default, to
                // two decimal places.
                Assert.Equal(loud / 3, Loudness(game), 2);
            }
        }

        [Fact]
        public void DepthCuePlaysWhenTheTargetPassesFromInFrontToBehind()
        {
            using TestGame game = Start(AxisType.Z);
            AudioSource cue = GameObject.Find("zSound").GetComponent<AudioSource>();
            // Holds Q for 3 s and lets the sound settle for 1 s, after which the cue must be
            // silent.
            game.Host.Hold(KeyCode.Q, 3f);
            game.Host.Wait(1f);
            Assert.False(cue.isPlaying);
            // Then moves with E one frame at a time, for up to 360 frames, until the cue starts.
            for (int frame = 0; frame < 360 && !cue.isPlaying; frame++)
            {
                game.Host.Hold(KeyCode.E, 1 / 60f);
            }
            Assert.True(cue.isPlaying);
        }
    }
}
