// The intro and the landing page.
using UnityEngine;

public static partial class Scenes
{
    static void RegisterIntro()
    {
        // "0_Intro" is the scene Scenes.First names, so it loads when no scene is given on the
        // command line.
        Engine.RegisterScene("0_Intro", () =>
        {
            var intro = Make("IntroPlanet");
            var particles = intro.AddComponent<ParticleRenderer>();
            // The particle renderer starts off and is handed to activateLevel to hold.
            particles.enabled = false;
            intro.AddComponent<activateLevel>().particleRenderer = particles;
            Portal();
            Music();
        });
        Engine.RegisterScene("level_splash_test", () =>
        {
            var page = Make("LandingPage").AddComponent<LandingPageGUI>();
            page._interfaceSkin = Skin("InterfaceSkin", 67);
            page.back = Blank("LandingBackground");
        });
    }
}
