/*
 * Runs a four-screen game menu (hangar, bridge, quarters, credits/controls) by enabling one of
 * four cameras at a time and drawing matching IMGUI content for it. Start fetches the HRNetwork
 * and CharacterProfile components from the code object, seeds the displayed part names and builds
 * the planet list. OnGUI draws the bottom navigation and settings buttons each pass, then calls
 * the screen function for every enabled camera. Leaving for any screen but the hangar first needs
 * checkSelection to pass, so a locked vehicle, color, weapon or equipment keeps the player in
 * place. Update watches the bridge's planet choice and loads that planet's scene.
 */
using UnityEngine;

/// <summary>
/// Main menu functions for Highroller Raiders
/// </summary>
public class MainMenuGUI : MonoBehaviour
{
    /// <summary>
    /// Hangar camera, which displays the racers
    /// </summary>
    public Camera Hangar;

    /// <summary>
    /// Bridge camera, which displays the entrance to the planets
    /// </summary>
    public Camera Bridge;

    /// <summary>
    /// Quarters camera, which displays the character customization
    /// </summary>
    public Camera Restroom;

    /// <summary>
    /// Credits Camera, which displays the credits scene
    /// </summary>
    public Camera Storage;

    /// <summary>
    /// Containing a click sound, which is played in various forms throughout the game
    /// </summary>
    public AudioSource menuSound;

    /// <summary>
    /// Containing a glass-sliding sound, which is played whenever the player changes the menu to another screen
    /// </summary>
    public AudioSource screenSound;

    /// <summary>
    /// Containing an error sound, which is played whenever the player encounters an error either attaining a new part via
    /// the credits system or in selecting a new race or character location.
    /// </summary>
    public AudioSource errorSound;

    /// <summary>
    /// Locked graphic for locked Racers or Parts
    /// </summary>
    public Texture2D locked;

    /// <summary>
    /// Texture controls.
    /// </summary>
    public Texture2D controls;


    /// <summary>
    /// Chooses what the Storage screen draws: false shows the credits list, true shows the controls
    /// texture. The Credits button clears it and the Controls button sets it, even when
    /// checkSelection then refuses the switch.
    /// </summary>
    bool showControls;

    /// <summary>
    /// Used to retrieve script data from this object
    /// </summary>
    public GameObject code;

    /// <summary>
    /// Highroller network class
    /// </summary>
    HRNetwork hrnet;

    /// <summary>
    /// The player's profile
    /// </summary>
    CharacterProfile cp;

    /// <summary>
    /// Skin used to draw the interface
    /// </summary>
    public GUISkin _interfaceSkin;

    /// <summary>
    /// Title of the Weapon
    /// </summary>
    GUIContent weapon;

    /// <summary>
    /// Name of the weapon
    /// </summary>
    string primary;

    /// <summary>
    /// Selected weapon
    /// </summary>
    string chosenPrimary;

    /// <summary>
    /// Title of the equipment unit
    /// </summary>
    GUIContent equipment;

    /// <summary>
    /// Name of the equipment unit
    /// </summary>
    string secondary;

    /// <summary>
    /// The selected equipment unit
    /// </summary>
    string chosenSecondary;

    /// <summary>
    /// Title attached to a chosen racer
    /// </summary>
    GUIContent colorVehicle;

    /// <summary>
    /// Name of a chosen racer
    /// </summary>
    string color;

    /// <summary>
    /// Name attached to a specific paint scheme/color
    /// </summary>
    string chosenColor;

    /// <summary>
    /// Description of the currently equipped equipment unit
    /// </summary>
    string equipmentDescription;

    /// <summary>
    /// Description of the currently equipped weapon unit
    /// </summary>
    string weaponDescription;

    // Various strings and textures of the various planets located using the bridge
    public string[] planetNames;

    /// <summary>
    /// Parallel to planetNames: Start reads planetDescription[i] for every i below
    /// planetNames.Length, so this array must be at least that long.
    /// </summary>
    public string[] planetDescription;

    /// <summary>
    /// Picture used for a planet that is open; indexed like planetNames.
    /// </summary>
    public Texture2D[] planetPictures;

    /// <summary>
    /// Picture used instead of planetPictures for planet index 1 while the profile level is below
    /// 5; Start reads every index, so it must match planetNames in length.
    /// </summary>
    public Texture2D[] planetPicturesLocked;

    /// <summary>
    /// Each planet colocated with its name, image and mission description
    /// </summary>
    GUIContent[] planets;

    /// <summary>
    /// Name of the racer's chosen ship
    /// </summary>
    GUIContent racer;

    /// <summary>
    /// The name of the racer's chosen ship
    /// </summary>
    string vehicle;

    // chosen name of the selected vehicle
    string chosenVehicle;

    // checkInt check if value has already been changed
    int checkInt;

    // preset interger of the window, which is used in the function call of the customize / hangar UI
    public int _windowID;

    /// <summary>
    /// Used to store temporary the basic value for speed
    /// </summary>
    int speedValue;

    /// <summary>
    /// Used to store temporary the basic value for handling
    /// </summary>
    int handlingValue;

    /// <summary>
    /// Used to store temporary the basic value for balance
    /// </summary>
    int balanceValue;

    /// <summary>
    /// Used to store temporary the basic value for shooting
    /// </summary>
    int shootValue;

    /// <summary>
    /// Used to store temporary the basic value of energy
    /// </summary>
    int energyValue;

    /// <summary>
    /// Used to inform the user about the storing / updating of his stats on the credits / controls screen
    /// </summary>
    string statsSaved;

    /// <summary>
    /// Checks if all stats are loaded
    /// </summary>
    bool statsLoaded;

    /// <summary>
    /// Used to show the players experience
    /// </summary>
    int experience;

    /// <summary>
    /// Used for the experience required for next level.
    /// </summary>
    int xp2NextLvl;

    /// <summary>
    /// Shows the player's current level
    /// </summary>
    int playerLevel;

    /// <summary>
    /// Unpresented value of the amount of skill points the player currently has
    /// </summary>
    int skillPoints;

    /// <summary>
    /// Error message used everytime something is wrong
    /// </summary>
    string hangarErrorMessage;

    /// <summary>
    /// Error message for unpresented skill points
    /// </summary>
    string emptyPoints;

    // general window
    Rect _generalWindowRect = new Rect(50, 50, 1200, 600);

    // locked style
    GUIStyle lockedStyle = new GUIStyle();

    // UI window switch
    public bool _showWindow = true;

    // used to select the planets
    int selectedPlanet = -1;

    // used to store the players name
    string playerName = string.Empty;

    /// <summary>
    /// Used to set the initial camera
    /// </summary>
    void Start()
    {
        // disable the hangar
        Hangar.enabled = false;

        // enable the bridge
        Bridge.enabled = true;

        // disable the restroom
        Restroom.enabled = false;

        // disable the storage room
        Storage.enabled = false;
        
        // Both components are looked up by type name on the code object and cast; OnGUI, Update
        // and the screen functions use hrnet and cp without null checks.
        hrnet = (HRNetwork)code.GetComponent("HRNetwork");

        cp = (CharacterProfile)code.GetComponent("CharacterProfile");
        // Seeds the hangar labels from the network component's current selection, so they show
        // real names before the player presses any arrow.
        chosenVehicle = hrnet.SelectedVehicleName;
        chosenColor = hrnet.SelectedTextureName;
        chosenPrimary = hrnet.SelectedWeaponName;
        chosenSecondary = hrnet.SelectedEquipmentName;
        equipmentDescription = hrnet.SelectedEquipmentDescription;
        weaponDescription = hrnet.SelectedWeaponDescription;
        // Starts empty so the quarters status label draws nothing until the player saves stats.
        statsSaved = string.Empty;

        // initialize object planets with gui content of the planet names and planet screenshots.
        planets = new GUIContent[planetNames.Length];
        // Builds one grid cell per planet name, with the name and description joined by a blank
        // line and a picture as the cell image.
        for (int i = 0; i < planetNames.Length; i++)
        {
            // Planet index 1 gets its locked picture when the profile level is below 5. The check
            // runs only here, so a level gained while this menu is open does not swap the picture.
            if (cp.level < 5 && i == 1)
            {
                planets[i] = new GUIContent(planetNames[i] + "\n\n" + planetDescription[i], planetPicturesLocked[i]);
            }
            else
            {
                planets[i] = new GUIContent(planetNames[i] + "\n\n" + planetDescription[i], planetPictures[i]);
            }
        }
        // initialize the locked style
        lockedStyle.normal.background = locked;
        // Sets up the style used for the name labels of locked items: a 36 by 36 box with the
        // locked texture as background and the item name centred in it.
        lockedStyle.fontSize = 15;
        lockedStyle.normal.textColor = new Color(1.0f, 0.30588236f, 0.0f, 1.0f);
        lockedStyle.fixedHeight = 36;
        lockedStyle.fixedWidth = 36;
        lockedStyle.stretchWidth = false;
        lockedStyle.stretchHeight = false;
        lockedStyle.alignment = TextAnchor.MiddleCenter;
        lockedStyle.imagePosition = ImagePosition.ImageLeft;
        // Equal left and right margins of 122 place the fixed-width box with the same spacing on
        // both sides inside its horizontal row.
        lockedStyle.margin.left = 122;
        lockedStyle.margin.right = 122;
    }

    /// <summary>
    /// Used to check which selection is made
    /// </summary>
    void Update()
    {
        // Spending or having points clears the "no skill points" notice, which the quarters screen
        // and its Grab It button set when skillPoints is 0.
        if (skillPoints > 0)
        {
            emptyPoints = string.Empty;
        }

        // if the position was changed
        // chosen planets
        if (selectedPlanet != checkInt)
        {
            // Records the new choice so the same choice is acted on only once. checkInt starts at
            // 0 and selectedPlanet at -1, so the first frame copies -1 and loads nothing.
            checkInt = selectedPlanet;
            // An index of -1 means no planet is picked.
            if (checkInt > -1) {
                // if planet number 2 is chosen, but has the required level, continue, otherwise skip loading the planet and wait for the chosen confirmation.
                if (checkInt == 1 && cp.level < 5) {
                }
                else
                {
                    // Loads the orbit scene for the picked planet; the zero-based index plus one
                    // is formatted to two digits, so index 0 loads "PlanetOrbit01" and index 2
                    // loads "PlanetOrbit03". For planet index 1 below level 5 nothing loads, and
                    // since checkInt now holds 1, clicking that cell again changes nothing until
                    // another planet is picked.
                    Application.LoadLevel("PlanetOrbit" + (selectedPlanet + 1).ToString("D2"));
                }
            }
        }
    }

    /// <summary>
    /// This function draws every item on the screen. This is for the main menu!
    /// </summary>
    void OnGUI()
    {
        // The skin must be set before any control is drawn, because every customStyles index below
        // reads from it.
        GUI.skin = _interfaceSkin;

        // Scales all GUI drawing from a 1280 by 768 layout to the real screen. On a 1920 by 1080
        // screen the factors are 1.5 and 1080 / 768 = 1.40625, so the Hangar button at (50, 650)
        // lands near (75, 914).
        GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(Screen.width / 1280.0f, Screen.height / 768.0f, 1.0f));
        // The Hangar button is always allowed: it clears any hangar error message and switches
        // cameras without checkSelection, because the hangar is where locked items are bought or
        // changed.
        if (GUI.Button(new Rect(50, 650, 96, 96), "Hangar", GUI.skin.customStyles[2]))
        {
            hangarErrorMessage = string.Empty;
            if (!Hangar.enabled)
            {
                // The slide sound plays only when the screen actually changes, not when the button
                // is pressed on the screen already shown.
                playScreenSound();
            }
            Hangar.enabled = true;
            Bridge.enabled = false;
            Restroom.enabled = false;
            Storage.enabled = false;
            // Forces the quarters screen to reload its stat snapshot from the profile the next
            // time it is opened.
            statsLoaded = false;
        }
        
        if (GUI.Button(new Rect(200, 650, 96, 96), "Bridge", GUI.skin.customStyles[3]))
        {
            // Leaving for the bridge needs all four selected parts to be unlocked; otherwise the
            // error text is set and shown when the hangar is drawn.
            if(checkSelection())
            {
                if (!Bridge.enabled)
                {
                    playScreenSound();
                }
                Hangar.enabled = false;
                Bridge.enabled = true;
                Restroom.enabled = false;
                Storage.enabled = false;
                statsLoaded = false;
            }
            else
            {
                hangarErrorMessage = "Items in vehicle configuration not available. Please change your configuration or buy the item.";
                playErrorSound();
            }
        }
        if (GUI.Button(new Rect(350, 650, 96, 96), "Quarters", GUI.skin.customStyles[4]))
        {
            // Same gate as the bridge. This button does not reset statsLoaded, so pressing it
            // again while in quarters keeps any unsaved point changes.
            if(checkSelection())
            {
                if (!Restroom.enabled)
                {
                    playScreenSound();
                }
                Hangar.enabled = false;
                Bridge.enabled = false;
                Restroom.enabled = true;
                Storage.enabled = false;
            }
            else
            {
                hangarErrorMessage = "Items in vehicle configuration not available. Please change your configuration or buy the item.";
                playErrorSound();
            }
        }
        if (GUI.Button(new Rect(500, 650, 96, 96), "Credits", GUI.skin.customStyles[5]))
        {
            // Chooses the credits list for the Storage screen before the gate, so the flag changes
            // even if the switch is refused.
            showControls = false;
            if(checkSelection())
            {
                if (!Storage.enabled)
                {
                    playScreenSound();
                }
                Hangar.enabled = false;
                Bridge.enabled = false;
                Restroom.enabled = false;
                Storage.enabled = true;
                statsLoaded = false;
            }
            else
            {
                hangarErrorMessage = "Items in vehicle configuration not available. Please change your configuration or buy the item.";
                playErrorSound();
            }
        }

        // The three quality buttons share one spot and only the one matching cp.selectedQuality is
        // drawn. Its label names the current level, and a click advances 0 to 1, 1 to 2 and 2 back
        // to 0, applies it through QualitySettings and saves the profile.
        if (cp.selectedQuality == 0 && GUI.Button(new Rect(850, 674, 64, 64), "Low\nQuality", GUI.skin.customStyles[65]))
        {
            cp.selectedQuality = 1;
            QualitySettings.SetQualityLevel(1);
            cp.storeCharacter();
        }

        if (cp.selectedQuality == 1 && GUI.Button(new Rect(850, 674, 64, 64), "Medium\nQuality", GUI.skin.customStyles[65]))
        {
            cp.selectedQuality = 2;
            QualitySettings.SetQualityLevel(2);
            cp.storeCharacter();
        }

        if (cp.selectedQuality == 2 && GUI.Button(new Rect(850, 674, 64, 64), "High\nQuality", GUI.skin.customStyles[65]))
        {
            cp.selectedQuality = 0;
            QualitySettings.SetQualityLevel(0);
            cp.storeCharacter();
        }

        // The full-screen toggle draws one of two buttons in the same spot, depending on the
        // current Screen.fullScreen value.
        if (!Screen.fullScreen && GUI.Button(new Rect(950, 674, 64, 64), "full-\nscreen", GUI.skin.customStyles[59]))
        {
            Screen.fullScreen = true;
        }

        if (Screen.fullScreen && GUI.Button(new Rect(950, 674, 64, 64), "Exit\nfull-\nscreen", GUI.skin.customStyles[59]))
        {
            Screen.fullScreen = false;
        }

        // AudioListener.pause stops all audio output. Both mute buttons share one spot, and the
        // test is made again right after a click, so the Unmute button can be drawn in the same
        // pass as the Mute click.
        if (!AudioListener.pause && GUI.Button(new Rect(1050, 674, 64, 64), "Mute", GUI.skin.customStyles[63]))
        {
            AudioListener.pause = true;
            Debug.Log(AudioListener.pause);
        }
        if (AudioListener.pause && GUI.Button(new Rect(1050, 674, 64, 64), "Unmute", GUI.skin.customStyles[64]))
        {
            AudioListener.pause = false;
            AudioListener.pause = true;
            AudioListener.pause = false;
            Debug.Log(AudioListener.pause);
        }

        // Controls reuses the Storage camera and credits screen function, with showControls set so
        // that the controls texture is drawn instead of the credit list.
        if (GUI.Button(new Rect(1150, 674, 64, 64), "Controls", GUI.skin.customStyles[66]))
        {
            showControls = true;
            if (checkSelection()) {
                if (!Storage.enabled) {
                    playScreenSound();
                }
                Hangar.enabled = false;
                Bridge.enabled = false;
                Restroom.enabled = false;
                Storage.enabled = true;
                statsLoaded = false;
            }
            else {
                hangarErrorMessage = "Items in vehicle configuration not available. Please change your configuration or buy the item.";
                playErrorSound();
            }
        }
        // Each screen function is drawn for every enabled camera. The buttons above always enable
        // exactly one, so one screen shows per pass.
        if (Hangar.enabled)
        {
            _customizeWindowFunction();
        }
        if (Bridge.enabled)
        {
            _raceWindowFunction();
        }
        if (Restroom.enabled)
        {
            _characterWindowFunction();
        }
        if (Storage.enabled)
        {
            _creditsWindowFunction();
        }
    }
    
    /// <summary>
    /// Window function belonging to the hangar activator, used to call the racer and character interface.
    /// </summary>
    void _customizeWindowFunction()
    {
        // The hangar lays out a title, the credit balance, an error line, a column of four part
        // selectors and a stat panel, all in the 1280 by 768 virtual space.
        GUILayout.BeginArea(new Rect(50, 20, 500, 50));
        GUILayout.Label("Hangar", GUI.skin.customStyles[55]);
        GUILayout.EndArea();
        GUILayout.BeginArea(new Rect(850, 20, 500, 50));
        GUILayout.BeginHorizontal();
        GUILayout.Label("Credits:", GUI.skin.customStyles[7]);
        GUILayout.Label(cp.credits.ToString(), GUI.skin.customStyles[7]);
        GUILayout.EndHorizontal();
        GUILayout.EndArea();

            // The error area is drawn on every pass, so an empty hangarErrorMessage simply shows
            // nothing.
            GUILayout.BeginArea(new Rect(550, 150, 550, 200));
            GUILayout.Label(hangarErrorMessage, GUI.skin.customStyles[55]);
            GUILayout.EndArea();
        GUILayout.BeginArea(new Rect(50, 50, 500, 600));
        GUILayout.BeginVertical(); {
            // Racer select
            GUILayout.BeginVertical(); // vehicle selecter
            GUILayout.Label("Racer", GUI.skin.customStyles[7]);
            GUILayout.BeginHorizontal();
            // The left arrow asks the network component for the previous vehicle and keeps the
            // returned name for the label; any old error message is cleared because the selection
            // changed.
            if (GUILayout.Button(string.Empty, GUI.skin.customStyles[6]))
            {
                playMenuSound();
                vehicle = hrnet.decreaseVehicleNumber();
                chosenVehicle = vehicle;
                eraseErrorMessage();
            }
            // Locked state is read from the profile's selected vehicle index, not from the name
            // returned by hrnet, so the label and buy button follow cp.selectedVehicle.
            if (!cp.unlockedVehicles[cp.selectedVehicle])
            {
                racer = new GUIContent(chosenVehicle);
                GUILayout.Label(racer, lockedStyle);
            }
            else
            {
                GUILayout.Label(chosenVehicle, GUI.skin.customStyles[8]);
            }
            if (GUILayout.Button(string.Empty, GUI.skin.customStyles[1]))
            {
                playMenuSound();
                vehicle = hrnet.increaseVehicleNumber();
                chosenVehicle = vehicle;
                eraseErrorMessage();
            }
            GUILayout.Space(40);
            if (!cp.unlockedVehicles[cp.selectedVehicle])
            {
                // The price button shows only for a locked vehicle. Buying needs credits at least
                // equal to the price: with 500 credits and a price of 500 the purchase goes
                // through and leaves 0, while a price of 501 sets "Not enough credits." and plays
                // the error sound.
                if (GUILayout.Button(hrnet.VehiclePrices[cp.selectedVehicle].ToString() + "\n Credits", GUI.skin.customStyles[60]))
                {
                    if (cp.credits >= hrnet.VehiclePrices[cp.selectedVehicle])
                    {
                        cp.SubtractCredits(hrnet.VehiclePrices[cp.selectedVehicle]);
                        // Assigning the selected index to UnlockedVehicles is how the profile is
                        // told which vehicle to unlock; storeCharacter then saves the profile
                        // after the credits are spent.
                        cp.UnlockedVehicles = cp.selectedVehicle;
                        cp.storeCharacter();
                        eraseErrorMessage();
                    }
                    else
                    {
                        hangarErrorMessage = "Not enough credits.";
                        playErrorSound();
                    }
                }
            }
            GUILayout.EndHorizontal();
            GUILayout.EndVertical(); // ends racer chooser

            // Paint color select
            GUILayout.BeginVertical(); // vehicle color selecter
            GUILayout.Label("Color", GUI.skin.customStyles[7]);
            GUILayout.BeginHorizontal();
            // Color selection works like the racer selector, with the lock and price read at
            // cp.selectedTexture.
            if (GUILayout.Button(string.Empty, GUI.skin.customStyles[6]))
            {
                menuSound.Play();
                color = hrnet.decreaseTextureNumber();
                chosenColor = color;
                eraseErrorMessage();
            }
            if (!cp.unlockedColors[cp.selectedTexture])
            {
                colorVehicle = new GUIContent(chosenColor);
                GUILayout.Label(colorVehicle, lockedStyle);
            }
            else
            {
                GUILayout.Label(chosenColor, GUI.skin.customStyles[8]);
            }
            if (GUILayout.Button(string.Empty, GUI.skin.customStyles[1]))
            {
                playMenuSound();
                color = hrnet.increaseTextureNumber();
                chosenColor = color;
                eraseErrorMessage();
            }
            GUILayout.Space(40);
            // Buying a color follows the vehicle purchase steps, with TexturePrices and
            // UnlockedColors.
            if (!cp.unlockedColors[cp.selectedTexture])
            {
                if (GUILayout.Button(hrnet.TexturePrices[cp.selectedTexture].ToString() + "\n Credits", GUI.skin.customStyles[60]))
                {
                    if (cp.credits >= hrnet.TexturePrices[cp.selectedTexture])
                    {
                        cp.SubtractCredits(hrnet.TexturePrices[cp.selectedTexture]);
                        cp.UnlockedColors = cp.selectedTexture;
                        cp.storeCharacter();
                        eraseErrorMessage();
                    }
                    else
                    {
                        hangarErrorMessage = "Not enough credits.";
                        playErrorSound();
                    }
                }
            }
            GUILayout.EndHorizontal();
            GUILayout.EndVertical(); // ends color chooser
            GUILayout.Space(20);

            // weapon system select
            GUILayout.BeginVertical();
            GUILayout.Label("Weapon", GUI.skin.customStyles[7]);
            GUILayout.BeginHorizontal();
            // Weapon arrows also refresh weaponDescription from the network component, so the text
            // under the selector matches the new weapon.
            if (GUILayout.Button(string.Empty, GUI.skin.customStyles[6]))
            {
                playMenuSound();
                primary = hrnet.decreaseWeaponNumber();
                chosenPrimary = primary;
                weaponDescription = hrnet.returnWeaponDescription();
                eraseErrorMessage();
            }
            // The weapon lock is read at cp.selectedWeapon.
            if (!cp.unlockedWeapons[cp.selectedWeapon])
            {
                weapon = new GUIContent(chosenPrimary);
                GUILayout.Label(weapon, lockedStyle);
            }
            else
            {
                GUILayout.Label(chosenPrimary, GUI.skin.customStyles[8]);
            }
            if (GUILayout.Button(string.Empty, GUI.skin.customStyles[1]))
            {
                playMenuSound();
                primary = hrnet.increaseWeaponNumber();
                chosenPrimary = primary;
                weaponDescription = hrnet.returnWeaponDescription();
                eraseErrorMessage();
            }
            GUILayout.Space(40);
            if (!cp.unlockedWeapons[cp.selectedWeapon])
            {
                // Buying a weapon follows the vehicle purchase steps, with WeaponPrices and
                // UnlockedWeapons.
                if (GUILayout.Button(hrnet.WeaponPrices[cp.selectedWeapon].ToString() + "\n Credits", GUI.skin.customStyles[60]))
                {
                    if (cp.credits >= hrnet.WeaponPrices[cp.selectedWeapon])
                    {
                        cp.SubtractCredits(hrnet.WeaponPrices[cp.selectedWeapon]);
                        cp.UnlockedWeapons = cp.selectedWeapon;
                        cp.storeCharacter();
                        eraseErrorMessage();
                    }
                    else
                    {
                        hangarErrorMessage = "Not enough credits.";
                        playErrorSound();
                    }
                }
            }
            GUILayout.EndHorizontal();
            GUILayout.EndVertical();
            GUILayout.Space(10);
            // The fixed 500 by 60 size keeps the description from pushing the equipment selector
            // around as its length changes.
            GUILayout.Label(weaponDescription, GUILayout.Width(500),GUILayout.Height(60));

            // equipment unit
            GUILayout.BeginVertical();
            GUILayout.Label("Equipment", GUI.skin.customStyles[7]);
            GUILayout.BeginHorizontal();
            // Equipment arrows refresh equipmentDescription the same way the weapon arrows refresh
            // theirs.
            if (GUILayout.Button(string.Empty, GUI.skin.customStyles[6]))
            {
                playMenuSound();
                secondary = hrnet.decreaseEquipmentNumber();
                chosenSecondary = secondary;
                equipmentDescription = hrnet.returnEquipmentDescription();
                eraseErrorMessage();
            }
            // The equipment lock is read at cp.selectedEquip.
            if (!cp.unlockedEquipment[cp.selectedEquip])
            {
                equipment = new GUIContent(chosenSecondary);
                GUILayout.Label(equipment, lockedStyle);
            }
            else
            {
                GUILayout.Label(chosenSecondary, GUI.skin.customStyles[8]);
            }
            if (GUILayout.Button(string.Empty, GUI.skin.customStyles[1]))
            {
                playMenuSound();
                secondary = hrnet.increaseEquipmentNumber();
                chosenSecondary = secondary;
                equipmentDescription = hrnet.returnEquipmentDescription();
                eraseErrorMessage();
            }
            GUILayout.Space(40);
            if (!cp.unlockedEquipment[cp.selectedEquip])
            {
                // Buying equipment follows the vehicle purchase steps, with EquipmentPrices and
                // UnlockedEquipment.
                if (GUILayout.Button(hrnet.EquipmentPrices[cp.selectedEquip].ToString() + "\n Credits", GUI.skin.customStyles[60]))
                {
                    if (cp.credits >= hrnet.EquipmentPrices[cp.selectedEquip])
                    {
                        cp.SubtractCredits(hrnet.EquipmentPrices[cp.selectedEquip]);
                        cp.UnlockedEquipment = cp.selectedEquip;
                        cp.storeCharacter();
                        eraseErrorMessage();
                    }
                    else
                    {
                        hangarErrorMessage = "Not enough credits.";
                        playErrorSound();
                    }
                }
            }
            GUILayout.EndHorizontal();
            GUILayout.EndVertical();
            GUILayout.Space(10);
            GUILayout.Label(equipmentDescription, GUILayout.Width(500), GUILayout.Height(60));
            GUILayout.EndVertical();

        } GUILayout.EndArea();

        // Draws each stat as a row of empty labels styled as bars, with the count chosen by
        // hrnet.vehicleClass. Class 1 gives acceleration 3, speed 1, handling 3, hull 1; class 2
        // gives 2 of each; class 3 gives 1, 3, 1, 3. Any other class value draws no bars.
        GUILayout.BeginArea(new Rect(700, 380, 400, 400));
        GUILayout.Label("Racer Stats", GUI.skin.customStyles[55]);
        GUILayout.BeginHorizontal();
        GUILayout.Label("Acceleration", GUI.skin.customStyles[19]);
        GUILayout.Space(20);
        // Acceleration bars: 3 for class 1, 2 for class 2, 1 for class 3.
        if (hrnet.vehicleClass == 1)
        {
            GUILayout.Label(string.Empty, GUI.skin.customStyles[58]);
            GUILayout.Space(8);
            GUILayout.Label(string.Empty, GUI.skin.customStyles[58]);
            GUILayout.Space(8);
            GUILayout.Label(string.Empty, GUI.skin.customStyles[58]);
        }
        if (hrnet.vehicleClass == 2)
        {
            GUILayout.Label(string.Empty, GUI.skin.customStyles[58]);
            GUILayout.Space(8);
            GUILayout.Label(string.Empty, GUI.skin.customStyles[58]);
        }
        if (hrnet.vehicleClass == 3)
        {
            GUILayout.Label(string.Empty, GUI.skin.customStyles[58]);
        }
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        GUILayout.Label("Speed", GUI.skin.customStyles[19]);
        GUILayout.Space(20);
        // Speed bars: 1 for class 1, 2 for class 2, 3 for class 3.
        if (hrnet.vehicleClass == 1)
        {
            GUILayout.Label(string.Empty, GUI.skin.customStyles[58]);
        }
        if (hrnet.vehicleClass == 2)
        {
            GUILayout.Label(string.Empty, GUI.skin.customStyles[58]);
            GUILayout.Space(8);
            GUILayout.Label(string.Empty, GUI.skin.customStyles[58]);
        }
        if (hrnet.vehicleClass == 3)
        {
            GUILayout.Label(string.Empty, GUI.skin.customStyles[58]);
            GUILayout.Space(8);
            GUILayout.Label(string.Empty, GUI.skin.customStyles[58]);
            GUILayout.Space(8);
            GUILayout.Label(string.Empty, GUI.skin.customStyles[58]);
        }
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        GUILayout.Label("Handling", GUI.skin.customStyles[19]);
        GUILayout.Space(20);
        // Handling bars follow the acceleration pattern: 3, 2 and 1.
        if (hrnet.vehicleClass == 1)
        {
            GUILayout.Label(string.Empty, GUI.skin.customStyles[58]);
            GUILayout.Space(8);
            GUILayout.Label(string.Empty, GUI.skin.customStyles[58]);
            GUILayout.Space(8);
            GUILayout.Label(string.Empty, GUI.skin.customStyles[58]);
        }
        if (hrnet.vehicleClass == 2)
        {
            GUILayout.Label(string.Empty, GUI.skin.customStyles[58]);
            GUILayout.Space(8);
            GUILayout.Label(string.Empty, GUI.skin.customStyles[58]);
        }
        if (hrnet.vehicleClass == 3)
        {
            GUILayout.Label(string.Empty, GUI.skin.customStyles[58]);
        }
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        GUILayout.Label("Hull", GUI.skin.customStyles[19]);
        GUILayout.Space(20);
        // Hull bars follow the speed pattern: 1, 2 and 3.
        if (hrnet.vehicleClass == 1)
        {
            GUILayout.Label(string.Empty, GUI.skin.customStyles[58]);
        }
        if (hrnet.vehicleClass == 2)
        {
            GUILayout.Label(string.Empty, GUI.skin.customStyles[58]);
            GUILayout.Space(8);
            GUILayout.Label(string.Empty, GUI.skin.customStyles[58]);
        }
        if (hrnet.vehicleClass == 3)
        {
            GUILayout.Label(string.Empty, GUI.skin.customStyles[58]);
            GUILayout.Space(8);
            GUILayout.Label(string.Empty, GUI.skin.customStyles[58]);
            GUILayout.Space(8);
            GUILayout.Label(string.Empty, GUI.skin.customStyles[58]);
        }
        GUILayout.EndHorizontal();
        GUILayout.EndArea();
    }

    /// <summary>
    /// Shows the planet grid on the bridge; choosing a cell only stores the index, and Update does
    /// the scene load on the next frame.
    /// </summary>
    void _raceWindowFunction()
    {
        GUILayout.BeginArea(new Rect(50, 20, 1000, 50));
        GUILayout.Label("Bridge", GUI.skin.customStyles[55]);
        GUILayout.EndArea();
        GUILayout.BeginArea(new Rect(40, 100, 1200, 400));
        // Lays the planets out two per row. selectedPlanet stays -1 until a cell is clicked, and
        // it keeps its value when the player leaves the bridge.
        selectedPlanet = GUILayout.SelectionGrid(selectedPlanet, planets, 2, GUI.skin.customStyles[10]);
        GUILayout.EndArea();
    }
    /// <summary>
    /// Shows the quarters screen, where skill points are spent on local copies of five stat levels
    /// and written to the profile only by the Grab It button.
    /// </summary>
    void _characterWindowFunction()
    {
        // Takes one snapshot of the profile when the screen opens after another screen's button
        // reset statsLoaded. Later passes show and change the local copies, not the profile.
        if (!statsLoaded)
        {
            statsSaved = string.Empty;
            experience = cp.xp;
            xp2NextLvl = cp.xp2NextLvl;
            playerLevel = cp.level;
            playerName = cp.PlayerName;
            speedValue = cp.speedLevel;
            handlingValue = cp.handlingLevel;
            balanceValue = cp.generatorLevel;
            shootValue = cp.targetLevel;
            energyValue = cp.energyLevel;
            // skillPoints comes from the profile's count of unset points; the + buttons below
            // lower only this local copy.
            skillPoints = cp.getUnsetPoints();
            if (skillPoints == 0)
            {
                emptyPoints = "-- No skill points --";
            }
            statsLoaded = true;
        }
        // The button position comes from the 1200 by 600 general window: x = 1200 - 168 = 1032 and
        // y = 600 - 35 = 565.
        if (GUI.Button(new Rect(_generalWindowRect.width - 168, _generalWindowRect.height - 35, 50, 50), "Grab It!", GUI.skin.customStyles[24]))
        {
            // Writes all five local stat values back to the profile at once and saves it.
            // skillPoints itself is not written, and the profile's unset count is read again only
            // when the snapshot reloads.
            cp.speedLevel = speedValue;
            cp.handlingLevel = handlingValue;
            cp.generatorLevel = balanceValue;
            cp.targetLevel = shootValue;
            cp.energyLevel = energyValue;
            cp.storeCharacter();
            emptyPoints = string.Empty;
            // With no points left the "no skill points" notice is shown; otherwise the saved
            // message is.
            if (skillPoints == 0) {
                emptyPoints = "-- No skill points --";
            }
            else {
                statsSaved = "-- You have grabbed the stats! --";
            }
        }

        // Both status labels sit in the same rectangle, at x = 1200 - 933 = 267 and y = 600 - 65 =
        // 535, so whichever string is non-empty is what the player sees.
        GUI.Label(new Rect(_generalWindowRect.width - 933, _generalWindowRect.height - 65, 300, 50), statsSaved, GUI.skin.customStyles[12]);
        GUI.Label(new Rect(_generalWindowRect.width - 933, _generalWindowRect.height - 65, 300, 50), emptyPoints, GUI.skin.customStyles[12]);
        GUILayout.BeginArea(new Rect(50, 20, 1000, 50));
        GUILayout.Label("Quarters", GUI.skin.customStyles[55]);
        GUILayout.EndArea();
        GUILayout.BeginArea(new Rect(50, 70, 1150, 450));
        GUILayout.BeginHorizontal();
        GUILayout.BeginVertical();
        GUILayout.BeginHorizontal();
        GUILayout.Label("Callsign", GUI.skin.customStyles[12]);
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        GUILayout.Label(playerName, GUI.skin.customStyles[25]);
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        GUILayout.Label("Current Level", GUI.skin.customStyles[12]);
        GUILayout.Label(playerLevel.ToString(), GUI.skin.customStyles[0]);
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        GUILayout.Label("Current Experience", GUI.skin.customStyles[12]);
        GUILayout.Label(experience.ToString(), GUI.skin.customStyles[0]);
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        GUILayout.Label("Next Level", GUI.skin.customStyles[12]);
        GUILayout.Label(xp2NextLvl.ToString(), GUI.skin.customStyles[0]);
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        GUILayout.Label("Available Skill Points", GUI.skin.customStyles[12]);
        GUILayout.Label(skillPoints.ToString(), GUI.skin.customStyles[0]);
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        GUILayout.FlexibleSpace();
        GUILayout.EndVertical();
        GUILayout.FlexibleSpace();
        GUILayout.BeginVertical();
        GUILayout.Label("Skills", GUI.skin.customStyles[12]);
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        GUILayout.Label("Speedster", GUI.skin.customStyles[13]);
        GUILayout.FlexibleSpace();
        GUILayout.Label("Raises your overall maximum speed.", GUI.skin.customStyles[19]);
        GUILayout.FlexibleSpace();
        GUILayout.Label(speedValue.ToString(), GUI.skin.customStyles[18]);
        // Each + button spends one local point on its stat. At 0 points it sets the notice
        // instead, and the notice is cleared again by Update once skillPoints rises above 0.
        if (GUILayout.Button("", GUI.skin.customStyles[20]))
        {
            if (skillPoints > 0)
            {
                playMenuSound();
                speedValue++;
                skillPoints--;
                statsSaved = string.Empty;
            }
            else
            {
                emptyPoints = "-- No skill points --";
                statsSaved = string.Empty;
            }
        }
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        GUILayout.FlexibleSpace();
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        GUILayout.Label("Driver", GUI.skin.customStyles[14]);
        GUILayout.FlexibleSpace();
        GUILayout.Label("Raises your handling skill.", GUI.skin.customStyles[19]);
        GUILayout.FlexibleSpace();
        GUILayout.Label(handlingValue.ToString(), GUI.skin.customStyles[18]);
        // Handling works like the speed row: one local point moves into handlingValue.
        if (GUILayout.Button("", GUI.skin.customStyles[20]))
        {
            if (skillPoints > 0)
            {
                playMenuSound();
                handlingValue++;
                skillPoints--;
                statsSaved = string.Empty;
            }
            else
            {
                emptyPoints = "-- No skill points --";
                statsSaved = string.Empty;
            }
        }
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        GUILayout.FlexibleSpace();
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        GUILayout.Label("Recharger", GUI.skin.customStyles[17]);
        GUILayout.FlexibleSpace();
        GUILayout.Label("Raises your energy recharge rate.", GUI.skin.customStyles[19]);
        GUILayout.FlexibleSpace();
        GUILayout.Label(balanceValue.ToString(), GUI.skin.customStyles[18]);
        // This row raises balanceValue, which Grab It writes to the profile's generatorLevel.
        if (GUILayout.Button("", GUI.skin.customStyles[20]))
        {
            if (skillPoints > 0)
            {
                playMenuSound();
                balanceValue++;
                skillPoints--;
                statsSaved = string.Empty;
            }
            else
            {
                emptyPoints = "-- No skill points --";
                statsSaved = string.Empty;
            }
        }
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        GUILayout.FlexibleSpace();
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        GUILayout.Label("Shooter", GUI.skin.customStyles[16]);
        GUILayout.FlexibleSpace();
        GUILayout.Label("Raises your lock speed.", GUI.skin.customStyles[19]);
        GUILayout.FlexibleSpace();
        GUILayout.Label(shootValue.ToString(), GUI.skin.customStyles[18]);
        // This row raises shootValue, which Grab It writes to the profile's targetLevel.
        if (GUILayout.Button("", GUI.skin.customStyles[20]))
        {
            if (skillPoints > 0)
            {
                playMenuSound();
                shootValue++;
                skillPoints--;
                statsSaved = string.Empty;
            }
            else
            {
                emptyPoints = "-- No skill points --";
                statsSaved = string.Empty;
            }
        }
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        GUILayout.FlexibleSpace();
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        GUILayout.Label("Energizer", GUI.skin.customStyles[15]);
        GUILayout.FlexibleSpace();
        GUILayout.Label("Raises your max energy level.", GUI.skin.customStyles[19]);
        GUILayout.FlexibleSpace();
        GUILayout.Label(energyValue.ToString(), GUI.skin.customStyles[18]);
        // This row raises energyValue, which Grab It writes to energyLevel.
        if (GUILayout.Button("", GUI.skin.customStyles[20]))
        {
            if (skillPoints > 0)
            {
                playMenuSound();
                energyValue++;
                skillPoints--;
                statsSaved = string.Empty;
            }
            else
            {
                emptyPoints = "-- No skill points --";
                statsSaved = string.Empty;
            }
        }
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        GUILayout.EndVertical();
        GUILayout.EndHorizontal();
        GUILayout.EndArea();
    }

    /// <summary>
    /// Draws the Storage screen, choosing by showControls between a list of credit entries, where
    /// each clickable entry calls openURL, and the full-area controls texture.
    /// </summary>
    void _creditsWindowFunction()
    {
        if (!showControls)
        {
            GUILayout.BeginArea(new Rect(50, 20, 1000, 50));
            GUILayout.Label("Credits", GUI.skin.customStyles[55]);
            GUILayout.EndArea();
            GUILayout.BeginArea(new Rect(50, 50, 1200, 600));
            GUILayout.Label("Orange text is clickable and links to the sites.", GUI.skin.customStyles[7]);
            GUILayout.BeginVertical();
            GUILayout.Label("Sounds & SFX", GUI.skin.customStyles[7]);
            // Each credit entry is a button in a link style; a click passes a page address and a
            // window name to openURL.
            if (GUILayout.Button("http://www.freesfx.co.uk - Free Sounds"
                , GUI.skin.customStyles[62]))
            { openURL("http://www.freesfx.co.uk", "http://www.freesfx.co.uk"); }
            // An empty label in the link style adds a blank gap between the sound credits.
            GUILayout.Label(string.Empty, GUI.skin.customStyles[62]);
            if (GUILayout.Button("Freesound.org - Sound pack downloaded from Freesound.org "
                , GUI.skin.customStyles[62]))
            { openURL("http://www.freesound.org/", "Freesound - SoundUser"); }
            if (GUILayout.Button("This pack of sounds contains sounds by SoundUser. You can find this pack online here"
                , GUI.skin.customStyles[62]))
            { openURL("http://www.freesound.org/people/SoundUser/packs/1094/", "Freesound - SoundUser - Pack"); }
            GUILayout.Label("Music", GUI.skin.customStyles[7]);
            if (GUILayout.Button("Music by RadioArtist - TrackArtist - http://www.radio-artist.example/ "
                , GUI.skin.customStyles[62]))
            {
                openURL("http://www.radio-artist.example/", "RadioArtist");
            }
            GUILayout.Label("Textures", GUI.skin.customStyles[7]);
            if (GUILayout.Button("Copyright (c) 2013 TextureArtist - Texture Set - http://www.texture-artist.example"
                , GUI.skin.customStyles[62]))
            { openURL("http://www.texture-artist.example", "TextureArtist"); }
            if (GUILayout.Button("Spiral Graphics - http://www.spiralgraphics.biz/"
                , GUI.skin.customStyles[62]))
            { openURL("http://www.spiralgraphics.biz/", "Spiral Graphics"); }
            GUILayout.Label("Icons", GUI.skin.customStyles[7]);
            if (GUILayout.Button("Game-Icons.net - http://game-icons.net\nby IconArtistOne, http://icon-artist-one.example\nby IconArtistTwo, http://icon-artist-two.example\nby IconArtistThree, http://icon-artist-three.example\nCreative Commons 3.0 BY license"
                , GUI.skin.customStyles[62]))
            { openURL("http://game-icons.net", "Game-icons.net"); }
            GUILayout.Label("Font", GUI.skin.customStyles[7]);
            if (GUILayout.Button("Xirod by http://typodermicfonts.com"
                , GUI.skin.customStyles[62]))
            { openURL("http://typodermicfonts.com", "http://typodermicfonts.com"); }
            GUILayout.EndVertical();
            GUILayout.EndArea();
        }
        if (showControls)
        {
            GUILayout.BeginArea(new Rect(50, 20, 1000, 50));
            GUILayout.Label("Controls", GUI.skin.customStyles[55]);
            GUILayout.EndArea();
            // The controls picture is stretched over the same 1200 by 600 area that the credit
            // list uses.
            GUI.DrawTexture(new Rect(50, 50, 1200, 600), controls);
        }
    }
    /// <summary>
    /// Builds a JavaScript window.open call and has Application.ExternalEval run it in the web page
    /// hosting the player. For url "a" and name "b" the evaluated text is window.open('a','b'); the
    /// name picks the browser window or tab, so entries that share a name reuse the same one.
    /// </summary>
    void openURL(string url, string name)
    {
        // this opens a new browser window
        string link = "window.open('" + url + "','" + name + "')";
        Application.ExternalEval(link);
    }
    /// <summary>
    /// Plays the click sound; the hangar and quarters controls call it on each accepted press.
    /// </summary>
    void playMenuSound()
    {
        menuSound.Play();
    }
    /// <summary>
    /// Plays the slide sound used when the navigation changes screens.
    /// </summary>
    void playScreenSound()
    {
        screenSound.Play();
    }
    /// <summary>
    /// Plays the error sound for refused purchases and refused screen changes.
    /// </summary>
    void playErrorSound()
    {
        errorSound.Play();
    }
    /// <summary>
    /// Clears the hangar message after a selection change or a successful purchase, so old errors
    /// do not stay on screen.
    /// </summary>
    void eraseErrorMessage()
    {
        hangarErrorMessage = string.Empty;
    }
    /// <summary>
    /// Returns true only when the selected vehicle, color, weapon and equipment are all unlocked in
    /// the profile; any one locked part makes it false. The Bridge, Quarters, Credits and Controls
    /// buttons use it as their gate.
    /// </summary>
    bool checkSelection()
    {
        var fine = true;
        if (!cp.unlockedVehicles[cp.selectedVehicle])
        {
            fine = false;
        }
        if (!cp.unlockedColors[cp.selectedTexture])
        {
            fine = false;
        }
        if (!cp.unlockedWeapons[cp.selectedWeapon])
        {
            fine = false;
        }
        if (!cp.unlockedEquipment[cp.selectedEquip])
        {
            fine = false;
        }
        return fine;
    }
}
