// What a race adds to a track: the HUD prefab (IngameGUI) that HRNetwork.GameGUI names, and the
// direction hint the racer hangs in front of the camera.
using UnityEngine;

public static partial class Scenes
{
    static partial void RegisterRace()
    {
        Engine.RegisterAsset("IngameGUI", () =>
        {
            var gui = Make("IngameGUI").AddComponent<IngameGUI>();
            gui._interfaceSkin = Skin("InterfaceSkin", 67);
            gui.myPosMarker = Blank("MyPosMarker");
            gui.posMarker = Blank("PosMarker");
            return gui.gameObject;
        });
        Engine.RegisterAsset("DirectionHint", () =>
        {
            var hint = Make("DirectionHint", null, typeof(MeshFilter), typeof(MeshRenderer));
            hint.GetComponent<MeshFilter>().sharedMesh = Mesh.Box("Arrow", 0.5f, 0.2f, 1.5f);
            hint.renderer.material.SetColor("_Emission", new Color(0, 1, 0, 0));
            return hint;
        });
    }
}
