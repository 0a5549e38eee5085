// The game's scenes and prefabs, built in code as the editor would have saved them: only what
// the game's scripts look up or read, with plain inspector values and blank placeholder art.
using System;
using UnityEngine;

public static partial class Scenes
{
    public const string First = "0_Intro";

    /// <summary>A fresh player: registers everything and loads the named scene.</summary>
    public static void Start(string scene, bool editor)
    {
        Engine.Reset();
        Engine.isPlaying = !editor;
        RegisterIntro();
        RegisterMenus();
        RegisterPrefabs();
        RegisterTracks();
        RegisterRace();
        RegisterEquipment();
        RegisterWeapons();
        Engine.LoadLevelNow(scene);
    }

    // Each part of the game registers its scenes and prefabs in a file of its own.
    static partial void RegisterMenus();
    static partial void RegisterPrefabs();
    static partial void RegisterTracks();
    static partial void RegisterRace();
    static partial void RegisterEquipment();
    static partial void RegisterWeapons();

    /// <summary>A new object in the scene being built (or the prefab), with components added in order.</summary>
    static GameObject Make(string name, Transform parent = null, params Type[] components)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.parent = parent;
        foreach (var t in components) go.AddComponent(t);
        return go;
    }

    static Texture2D Blank(string name) => new Texture2D(1, 1) { name = name };

    static GUISkin Skin(string name, int customStyles)
    {
        var skin = new GUISkin { name = name };
        var styles = new GUIStyle[customStyles];
        for (int i = 0; i < customStyles; i++) styles[i] = new GUIStyle { name = "style" + i };
        skin.customStyles = styles;
        return skin;
    }
}
