/*
 * Checks that Profile.AddResult keeps a run whose values are set, and throws for a run whose
 * values were never set.
 */
using System;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ProfileTests
    {
        [Fact]
        public void AddResultFilesRunsByModeAndRejectsRunsWithoutValues()
        {
            var profile = ScriptableObject.CreateInstance<Profile>();
            var run = new PinataRunData();
            run.SetValues(3, 5, 12);
            profile.AddResult(run);
            Assert.Same(run, Assert.Single(profile.Results));
            Assert.Throws<Exception>(() => profile.AddResult(new ShellGameRunData()));
        }
    }
}
