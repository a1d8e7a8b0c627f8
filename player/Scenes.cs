// The host's part of the editor's scene and prefab files: builds each scene and prefab as
// shared/scenes.md lists them, with blank placeholder art and clips.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Each spec is turned into objects line by line by Build, with member assignments held back until
/// the whole spec exists, and Find resolves paths the same way for specs, commands and references.
/// </summary>
public static class Scenes
{
    // One object a line, one space of indent a level: [~]Name (~ starts inactive), then
    // components, #Tag, @x,y (local position), member=value (a path from a root for a reference)
    // and a "text" for the Text. The credits Canvas has Unity's scale for a canvas whose 1280
    // units span the camera's 10 world units.
    private static readonly Dictionary<string, string> specs = new Dictionary<string, string>
    {
        [Constants.MAIN_SCENE] = @"
GameManager GameManager
SoundManager SoundManager AudioSource AudioSource AudioSource
PlayServiceCon PlayServiceCon
InAppCon InAppCon
SocialCon SocialCon
SavedGameCon SavedGameCon
Canvas GUIControl_Main startPanel=Canvas/StartPanel stagePanel=Canvas/StagePanel scorePanel=Canvas/ScorePanel
 StartPanel
  Title Text
  StartButton Button
  CreditsButton Button
  SettingsButton Button
  LeaderBoardButton Button
  AchievementsButton Button
  TwitterButton Button
  FacebookButton Button
  FreeGemsButton Button
  ~SettingsModal
   SettingsPanel Animator
    Title Text ""SETTINGS""
    MusicButton Button
     OffMark Image
    SoundButton Button
     OffMark Image
    CloudUploadButton Button
    CloudDownloadButton Button
    ExitButton Button
  ~QuitModal
   QuitPanel Animator
    Title Text ""QUIT""
    Message Text ""Do you want to quit?""
    YesButton Button
    CancelButton Button
  ~FreeGemsModal
   FreeGemsPanel Animator
    Title Text ""FREE GEMS""
    Message Text ""You got 2 gems!""
    Icon Image
    ExitButton Button
  ~LoadingModal
   Loading
 StagePanel
  ScrollView
   Content
  HomeButton Button
  ShopButton Button
  TipsButton Button
  ShopModal
   ItemPanel
    Title Text
    Description Text
    BuyButton Button
    Price
     Icon Image
     Amount Text
   TouchItemButton Button
    Selected Image
    Info
     Text Text
   BombItemButton Button
    Selected Image
    Info
     Text Text
   CoinsItemButton Button
    Selected Image
   HeartItemButton Button
    Selected Image
    Info
     Text Text
   MeatItemButton Button
    Selected Image
    Info
     Text Text
   MoreGemsButton Button
   DoneButton Button
  GemModal
   GemPanel Animator
    Gems20Button Button
    Gems110Button Button
    Gems230Button Button
    Gems600Button Button
    ExitButton Button
  Wallet
   CoinIcon Image
   GemIcon Image
   Coins Text
   Gems Text
  ScantyModal
   ScantyPanel Animator
    Title Text
    Description Text
    ExitButton Button
  TipsModal
   HowToPlay
   BombTips
   HeartTips
   MeatTips
   GemsTips
   LeftArrow Button
   RightArrow Button
   QuitButton Button
 ScorePanel
  ClearPanel
   Title Text ""STAGE CLEAR""
   Score
    Label Text ""SCORE""
    Digit Text
   Coins
    Label Text ""COINS""
    Digit Text
   WatchVideoButton Button
  FailPanel
   Title Text ""STAGE FAILED""
   Bonus
    Label Text ""BONUS""
    Digit Text
  HomeButton Button
  NextButton Button",

        [Constants.PLAY_SCENE] = @"
BgCanvas #BgCanvas
EnemyCanvas #EnemyCanvas
SpawnPosition @0,5.7
LevelControl LevelControl PoolControl spawnPosition=SpawnPosition
LevelEnd @0,-55 BoxCollider2D LevelEnd isTrigger=true size=20,100
ItemControl ItemControl
Canvas GUIControl_Level inGameUI=Canvas/InGameUI dangerSign=Canvas/DangerSign
 InGameUI
  ScoreBoard
   Score Text
  PauseButton Button
  HeartPanel
   Heart Image
   Heart Image
   Heart Image
   ExtraHearts Text
  ItemBar
   BombButton Button
    Badge Image
     Count Text
    Cooldown
     Fill Image
   HeartButton Button
    Badge Image
     Count Text
   MeatButton Button
    Badge Image
     Count Text
    Cooldown
     Fill Image
  PlayTimeBar Scrollbar
  PauseModal
   PausePanel Animator
    ResumeButton Button
    RestartButton Button
    MenuButton Button
    BgmButton Button
     OffMark Image
    FxButton Button
     OffMark Image
  Stage Text
 DangerSign Animator",

        [Constants.LOADING_SCENE] = @"
Canvas
 Loading Text ""Loading...""",

        [Constants.CREDITS_SCENE] = @"
Canvas GUIControl_Credits creditsPanel=Canvas/CreditsPanel localScale=0.0078125,0.0078125
 CreditsPanel
  Title Text ""CREDITS""
  ScrollView
   Content RectTransform Text ""Made by the game's developers""
  BackButton Button",
    };

    /// <summary>
    /// Registered as a prefab; its objects are built with the same rules as a scene.
    /// </summary>
    private const string LevelButton = @"
LevelButton
 Cleared Image
 Open Image
 Locked Image
 Number Text
 Click Button";

    /// <summary>
    /// A string.Format template: {0} becomes the enemy's name, which names the root object, the
    /// component added to it and the root of the healthBar path.
    /// </summary>
    private const string EnemyPrefab = @"
{0} #Enemy SpriteRenderer BoxCollider2D Animator {0} healthBar={0}/HealthBar size=1,1.2
 HealthBar @0,0.8 Scrollbar Image
  SlidingArea
   Handle Image
 Shadow @0,-0.6 SpriteRenderer";

    /// <summary>
    /// Each name becomes one enemy prefab, and the component named after it has to exist as a
    /// Component type, or FindType throws.
    /// </summary>
    private static readonly string[] Enemies = { "BoyZombie", "OldZombie", "SkullZombie", "GirlZombie", "WitchZombie",
        "BlanketZombie", "TunnelZombie", "PoliceZombie", "PumpkinZombie", "BaldZombie", "ChineseZombie", "BatZombie" };

    private static readonly string[] Backgrounds = { "bg_forest", "bg_swamp", "bg_city", "bg_desert", "bg_rural", "bg_cemetery" };

    /// <summary>
    /// Static, so a second GamePlayer in the same process does not build the assets again.
    /// </summary>
    private static bool assetsMade;

    /// <summary>Makes the prefabs and images that scripts load through Resources, once.</summary>
    public static void MakeAssets()
    {
        if (assetsMade)
        {
            return;
        }
        assetsMade = true;
        // CreatingAssets is raised only while the prefabs below are built and lowered after.
        Host.CreatingAssets = true;
        // Each prefab spec has one root line, so the first root is the prefab.
        Resources.Register(Constants.UI_PREFAB_FOLDER + "LevelButton", Build(LevelButton)[0]);
        foreach (string bg in Backgrounds)
        {
            // A background is a single object named after its resource with one Image.
            Resources.Register(Constants.BG_PREFAB_FOLDER + bg, Build(bg + " Image")[0]);
        }
        foreach (string enemy in Enemies)
        {
            Resources.Register(Constants.ENEMY_PREFABS_FOLDER + enemy, Build(string.Format(EnemyPrefab, enemy))[0]);
        }
        Resources.Register(Constants.IMAGES_FOLDER + "icon_coin", new Sprite { name = "icon_coin" });
        Resources.Register(Constants.IMAGES_FOLDER + "icon_gem", new Sprite { name = "icon_gem" });
        Host.CreatingAssets = false;
    }

    public static void BuildScene(string name)
    {
        // A scene name not in specs throws KeyNotFoundException.
        Build(specs[name]);
    }

    /// <summary>
    /// The stack holds the chain of ancestors of the current line: it is cut to the line's indent,
    /// and the last remaining entry becomes the parent. Indent may rise by at most one per line,
    /// because a deeper jump leaves no entry at depth - 1 and the cut throws.
    /// </summary>
    private static List<GameObject> Build(string spec)
    {
        var roots = new List<GameObject>();
        var stack = new List<GameObject>();
        var members = new List<(GameObject, string, string)>();
        foreach (string raw in spec.Split('\n'))
        {
            string line = raw.TrimEnd();
            if (line.Trim().Length == 0)
            {
                continue;
            }
            // Depth is the count of leading spaces, so " StartPanel" is a child of the root above
            // it and "  Title" a grandchild.
            int depth = line.Length - line.TrimStart().Length;
            string text = null;
            // The text runs from the first quote to the last character, so the line must end with
            // the closing quote; `Title Text "SETTINGS"` gives SETTINGS. The line is cut before
            // the quote so spaces in the text don't become tokens.
            int quote = line.IndexOf('"');
            if (quote >= 0)
            {
                text = line.Substring(quote + 1, line.Length - quote - 2);
                line = line.Substring(0, quote);
            }
            string[] tokens = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            string name = tokens[0].TrimStart('~');
            // With a RectTransform token the object is created with a RectTransform in place of a
            // plain Transform, so the token is skipped when components are added.
            var go = new GameObject(name, tokens.Contains("RectTransform") ? new[] { typeof(RectTransform) } : new Type[0]);
            foreach (string token in tokens.Skip(1))
            {
                if (token.StartsWith("#"))
                {
                    go.tag = token.Substring(1);
                }
                else if (token.StartsWith("@"))
                {
                    go.transform.localPosition = Vector(token.Substring(1));
                }
                else if (token.Contains('='))
                {
                    // Member assignments wait until every object of the spec exists, so a
                    // reference can name an object on a later line; the value can't contain '='.
                    members.Add((go, token.Split('=')[0], token.Split('=')[1]));
                }
                else if (token == "Button")
                {
                    // The Image is added first and made the target graphic, which is why Show
                    // skips Images on button objects.
                    Image graphic = go.AddComponent<Image>();
                    go.AddComponent<Button>().targetGraphic = graphic;
                }
                else if (token != "RectTransform")
                {
                    // Any other token is taken as a component type name.
                    go.AddComponent(FindType(token));
                }
            }
            if (text != null)
            {
                // A quoted text needs a Text component on the same line.
                go.GetComponent<Text>().text = text;
            }
            // Clips are filled before the deferred members are set, so a member line naming a clip
            // field would win.
            FillClips(go);
            stack.RemoveRange(depth, stack.Count - depth);
            if (depth > 0)
            {
                go.transform.SetParent(stack[depth - 1].transform, false);
            }
            else
            {
                roots.Add(go);
            }
            stack.Add(go);
            if (tokens[0].StartsWith("~"))
            {
                // Deactivated after parenting, so the object and every child added under it later
                // are inactive in the hierarchy.
                go.SetActive(false);
            }
        }
        // References are looked up only among this spec's roots, so a prefab path can reach only
        // that prefab's own objects.
        foreach ((GameObject go, string member, string value) in members)
        {
            Set(go, member, value, roots);
        }
        return roots;
    }

    /// <summary>
    /// Sets the value on every component of the object that has a public field with that name, and
    /// silently does nothing if none has it. Bools and vectors are parsed; any other field type
    /// takes the object at the path, or its first component of the field's type. A reference path
    /// that finds nothing throws unless the field is a GameObject.
    /// </summary>
    private static void Set(GameObject go, string member, string value, List<GameObject> roots)
    {
        foreach (Component c in go.GetComponents<Component>())
        {
            FieldInfo field = c.GetType().GetField(member);
            if (field == null)
            {
                continue;
            }
            Type type = field.FieldType;
            object v;
            if (type == typeof(bool))
            {
                v = bool.Parse(value);
            }
            else if (type == typeof(Vector2))
            {
                v = (Vector2)Vector(value);
            }
            else if (type == typeof(Vector3))
            {
                v = Vector(value);
            }
            else
            {
                GameObject target = Find(roots, value);
                v = type == typeof(GameObject) ? target : (object)target.GetComponents<Component>().First(type.IsInstanceOfType);
            }
            field.SetValue(c, v);
        }
    }

    /// <summary>Fills every empty AudioClip field with a blank clip named after the field, and clip arrays with six.</summary>
    private static void FillClips(GameObject go)
    {
        // Writes every public AudioClip field of each MonoBehaviour with a clip named after the
        // field, whatever it held before; a field named hits gets hits, and an array gets hits0 to
        // hits5.
        foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>())
        {
            foreach (FieldInfo field in b.GetType().GetFields())
            {
                if (field.FieldType == typeof(AudioClip))
                {
                    field.SetValue(b, new AudioClip { name = field.Name });
                }
                else if (field.FieldType == typeof(AudioClip[]))
                {
                    field.SetValue(b, Enumerable.Range(0, 6).Select(i => new AudioClip { name = field.Name + i }).ToArray());
                }
            }
        }
    }

    /// <summary>Finds an object by its path of names from a root; "Name[n]" is the n-th of that name (from 1).</summary>
    public static GameObject Find(IEnumerable<GameObject> roots, string path)
    {
        // Each segment is matched among the children of the previous match, starting at the roots;
        // "Heart[2]" is the second child named Heart. Active state is not checked, so inactive
        // objects are found too.
        IEnumerable<GameObject> level = roots;
        GameObject found = null;
        foreach (string segment in path.Split('/'))
        {
            string name = segment;
            int index = 1;
            int bracket = segment.IndexOf('[');
            if (bracket > 0 && segment.EndsWith("]"))
            {
                name = segment.Substring(0, bracket);
                index = int.Parse(segment.Substring(bracket + 1, segment.Length - bracket - 2));
            }
            // Skip(index - 1) makes the bracket index count from 1.
            found = level.Where(go => go.name == name).Skip(index - 1).FirstOrDefault();
            if (found == null)
            {
                return null;
            }
            level = Children(found);
        }
        return found;
    }

    /// <summary>
    /// Lazily yields the children in transform order and reads childCount on every step.
    /// </summary>
    public static IEnumerable<GameObject> Children(GameObject go)
    {
        for (int i = 0; i < go.transform.childCount; i++)
        {
            yield return go.transform.GetChild(i).gameObject;
        }
    }

    /// <summary>
    /// Reads "x,y" with the invariant culture; z is always 0 and any further values are ignored.
    /// </summary>
    private static Vector3 Vector(string value)
    {
        float[] xy = value.Split(',').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
        return new Vector3(xy[0], xy[1], 0);
    }

    private static Type FindType(string name)
    {
        // The engine's assembly is searched before the game's, so an engine type wins a name
        // clash; the types are listed again on every call.
        foreach (Assembly assembly in new[] { typeof(GameObject).Assembly, typeof(GameManager).Assembly })
        {
            Type type = assembly.GetTypes().FirstOrDefault(t => t.Name == name && typeof(Component).IsAssignableFrom(t));
            if (type != null)
            {
                return type;
            }
        }
        throw new ArgumentException("no component " + name);
    }
}
