/*
 * Builds the scene in code, as a scene file would describe it, and leaves it asleep until Load.
 * Each object goes under an inactive root, and its private serialized fields are filled through
 * Host.Set, so the behaviours that Load wakes find their references already set in Awake. It also
 * fixes the application identity and a 1080x1920 screen, which DataClient and DeviceSpecs read.
 * The caller supplies only the promotion settings URL.
 */
using DordaTor;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

// The game's scene, built in code as a scene file would hold it; Load wakes it.
public class GameScene
{
    public readonly GameObject root = new GameObject("Scene");
    public readonly AudioSource audioSource;
    public readonly AudioPlayer audioPlayer;
    public readonly AudioMixer musicMixer = new AudioMixer("Music", "Default", "Temporary");
    public readonly AudioMixer sfxMixer = new AudioMixer("SFX", "Normal", "Muted");
    public readonly AudioClip jingle = new AudioClip("Jingle", 2);
    public readonly FTUE ftue;
    public readonly PromotionsManager promotionsManager;
    public readonly PromotionDisplay promotionDisplay;

    public GameScene(string promoSettingsURL)
    {
        // Must come first: with the root inactive, AddComponent below wakes nothing before
        // Host.Set fills the fields.
        root.SetActive(false);
        Application.version = "1.2.0";
        Application.identifier = "com.example.jigsaw";
        Application.platform = RuntimePlatform.LinuxPlayer;
        Screen.width = 1080;
        Screen.height = 1920;

        audioSource = Add<AudioSource>("Audio", root);
        audioPlayer = audioSource.gameObject.AddComponent<AudioPlayer>();
        Host.Set(audioPlayer, "backgroundTrack", new AudioClip("Theme", 60));
        // Looked up by name; a name not given to the mixer's constructor above would give null.
        Host.Set(audioPlayer, "defaultBGSnapshot", musicMixer.FindSnapshot("Default"));
        Host.Set(audioPlayer, "temporaryBGSnapshot", musicMixer.FindSnapshot("Temporary"));
        Host.Set(audioPlayer, "sfxMixer", sfxMixer);
        Host.Set(audioPlayer, "sfxMixerGroup", new AudioMixerGroup { name = "SFX" });
        Host.Set(audioPlayer, "playBGTrackOnAwake", true);
        Host.Set(audioPlayer, "musicToggle", AddToggle("MusicToggle", audioPlayer.ToggleBackgroundTrack));
        Host.Set(audioPlayer, "sfxToggle", AddToggle("SFXToggle", audioPlayer.ToggleSFXTrack));
        AddButton("PlayJingle", root).onClick.AddListener(() =>
            AudioPlayer.Instance.PlayBackgroundTrack(jingle, () => Debug.Log("Jingle finished")));

        ftue = Add<FTUE>("FTUE", root);
        ftue.storageKey = "FTUECompleted";
        ftue.instructionSet = ftue.gameObject.AddComponent<InstructionSet>();
        Host.Set(ftue, "tapTimeout", 0.5f);
        var instructions = new[] { "Instruction1", "Instruction2", "Instruction3" };
        // Each instruction is an inactive Button under the FTUE object, kept in array order, so
        // none shows until InstructionSet.StartRunning activates the first.
        Host.Set(ftue.instructionSet, "instructions", System.Array.ConvertAll(instructions, n => AddButton(n, ftue.gameObject, false)));
        AddButton("StartTutorial", root).onClick.AddListener(ftue.StartRunning);

        var migrater = Add<CompatibilityMigrater>("Migrater", root);
        Host.Set(migrater, "androidKeysToSetTrue", new[] { "SavedGamesMigrated", "SettingsMigrated" });
        Host.Set(migrater, "iOSKeysToSetTrue", new[] { "SettingsMigrated" });

        // DataClient and PromotionsManager share one object, which is how the next line reaches
        // the DataClient.
        promotionsManager = Add<DataClient>("PromotionsManager", root).gameObject.AddComponent<PromotionsManager>();
        Host.Set(promotionsManager.GetComponent<DataClient>(), "settingsURL", promoSettingsURL);
        Host.Set(promotionsManager, "utm_source", "jigsaw");
        Host.Set(promotionsManager, "utm_medium", "game");
        // Kept as written; Promotion.Create replaces the text {bundleID} in its utm string with
        // the bundle ID it is given.
        Host.Set(promotionsManager, "utm_term", "{bundleID}");
        Host.Set(promotionsManager, "utm_campaign", "launch");
        var canvas = Add<CanvasScaler>("PromoCanvas", root);
        promotionDisplay = canvas.gameObject.AddComponent<PromotionDisplay>();
        Host.Set(promotionsManager, "primaryDisplay", promotionDisplay);
        Host.Set(promotionDisplay, "AdsCanvas", canvas);
        Host.Set(promotionDisplay, "AdsTint", Add<Image>("AdsTint", canvas.gameObject, false).GetComponent<RectTransform>());
        Host.Set(promotionDisplay, "AdsContainer", Add<Image>("AdsContainer", canvas.gameObject, false).GetComponent<RectTransform>());
        var ageGate = canvas.gameObject.AddComponent<CrossPromoAgeGate>();
        var panel = new GameObject("AgeGate");
        panel.transform.parent = canvas.transform;
        // Hidden until the age gate shows it, so its input field and button are not found by name
        // before then.
        panel.SetActive(false);
        Host.Set(ageGate, "panel", panel);
        Host.Set(ageGate, "birthYearInput", Add<InputField>("BirthYear", panel));
        Host.Set(ageGate, "confirmButton", AddButton("Confirm", panel));
        Host.Set(promotionDisplay, "ageGate", ageGate);
    }

    /// <summary>
    /// Objects made inactive, such as the instructions and the age gate's panel, wake later, when
    /// first shown.
    /// </summary>
    public void Load()
    {
        root.SetActive(true);
    }

    /// <summary>
    /// T is added after the parent and active state are set, so it wakes at once only if the new
    /// object is already active in the hierarchy.
    /// </summary>
    private static T Add<T>(string name, GameObject parent, bool active = true) where T : Component, new()
    {
        var obj = new GameObject(name);
        obj.transform.parent = parent.transform;
        obj.SetActive(active);
        return obj.AddComponent<T>();
    }

    private Button AddButton(string name, GameObject parent, bool active = true)
    {
        return Add<Button>(name, parent, active);
    }

    private Jigsaw.Toggle AddToggle(string name, System.Action onTap)
    {
        var button = AddButton(name, root);
        var toggle = button.gameObject.AddComponent<Jigsaw.Toggle>();
        Host.Set(toggle, "onGraphic", Add<Image>(name + "On", button.gameObject).gameObject);
        Host.Set(toggle, "offGraphic", Add<Image>(name + "Off", button.gameObject).gameObject);
        // Added before Toggle's Awake adds its own listener at Load, so a tap runs onTap first and
        // then flips the graphics.
        button.onClick.AddListener(onTap);
        return toggle;
    }
}
