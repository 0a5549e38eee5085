/*
 * Runs the intro and landing scenes in a fresh game, sends pointer events to IntroPlanet and
 * clicks controls by label, then checks the particle renderer, the screen text and the levels the
 * output reports as loaded.
 */
using UnityEngine;
using Xunit;

public class IntroTests
{
    [Fact]
    public void J1_IntroObjectShowsParticlesWhilePointedAndClickLoadsSplash()
    {
        var run = new Run("0_Intro");
        var particles = Run.Find("IntroPlanet").GetComponent<ParticleRenderer>();
        run.Exec("mouse IntroPlanet over", "frames 1");
        Assert.True(particles.enabled);
        run.Exec("mouse IntroPlanet exit", "frames 1");
        Assert.False(particles.enabled);
        Assert.Contains("level level_splash_test loaded", run.Exec("mouse IntroPlanet down", "frames 2"));
    }

    [Fact]
    public void J2_LandingPageShowsTitleAndPlayLoadsMain()
    {
        var run = new Run("level_splash_test");
        string screen = run.Exec("frames 1", "screen");
        Assert.Contains("Label \"Vortex I.S.\"", screen);
        Assert.Contains("Box \"Beta Version 1.91\"", screen);
        // The landing page has no Quit button; clicking it only reports that no control shows that
        // label.
        Assert.Contains("no control shows \"Quit\"", run.Exec("click Quit", "frames 1"));
        Assert.Contains("level Main loaded", run.Exec("click Play", "frames 2"));
    }
}
