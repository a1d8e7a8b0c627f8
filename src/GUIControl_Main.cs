/*
 * Runs the main menu scene's UI. It covers a start screen, a scrollable level map with an item
 * shop, a gem store and tips pages, and a score screen shown after a level is cleared or failed.
 * Awake looks up the shared GameManager and SoundManager, starts the store setup and calls
 * InitMain. InitMain caches widgets by fixed child index, builds the level map, wires all button
 * listeners, and then opens the panel that GameManager.stageMode names. stageMode is the main
 * shared state: the panel-switching methods write it, and the back key, the score buttons and the
 * double-coins animation read it. Purchases and rewards go through GameManager update calls, after
 * which the coin and gem labels are re-read from gameData.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Only the three panel fields below are expected from the Inspector. Every other widget reference
/// is found at runtime beneath them by child index, so reordering children inside those panels
/// changes which object each field ends up holding.
/// </summary>
public class GUIControl_Main : MonoBehaviour {
    public GameObject startPanel;
    public GameObject stagePanel;
    public GameObject scorePanel;

    private Button startButton;
    private Button creditsButton;
    private Button settingsButton;
    private Button leaderBoardButton;
    private Button achievementsButton;
    private Button twitterButton;
    private Button facebookButton;
    private Button dailyFreeGemsAds;

    private GameObject settingsModal;
    private GameObject settingsPanel;
    private Button settingsExitButton;
    private Button musicButton;
    private Button soundButton;
    private Button cloudUploadButton;
    private Button cloudDownloadButton;

    /// <summary>
    /// Both are public, but StartPanelSetup overwrites them with children of startPanel, so any
    /// value assigned in the Inspector is replaced at startup.
    /// </summary>
    public GameObject loading;
    public GameObject loadingModal;
    
    private GameObject quitAppModal;
    private GameObject quitAppPanel;
    private Button quitYes;
    private Button quitCancel;

    private Animator settingsPanelAnim;
    private Animator quitAppPanelAnim;
    
    private GameObject freeGemsModal;
    private GameObject freeGemsPanel;
    private Button freeGemsExitButton;
    private Animator freeGemsPanelAnim;

    private Button homeButton;
    private Button shopButton;
    private Button tipsButton;
    private GameObject scrollView;
    /// <summary>
    /// Null until LevelPositionSetup fills it. PopulateLevel and ActiveStageCentering both index
    /// into it, so it must be set before either runs.
    /// </summary>
    private Vector3[] levelPosition;

    private GameObject clearPanel;
    private GameObject failPanel;
    private Button homeButton_score;
    private Button nextButton_score;
    private Button watchVideoDoubleCoins;
    private Button moveToItemUpdate;
    private Text scoreDigit;
    private Text coinsDigit;
    private Text bonusCoinsDigit;

    private GameObject shopModal;

    private GameObject gemModal;

    private GameObject scantyModal;

    private GameObject tipsModal;

    private Text itemDescription;
    private Text itemTitle;
    private Button itemBuyButton;
    private Image itemPriceIcon;
    private Text itemPrice;
    private Button touchItemButton;
    private Button bombItemButton;
    private Button coinsItemButton;
    private Button heartItemButton;
    private Button meatItemButton;
    private Button moreGemButton;
    private Button doneButton;
    private Text touchItemInfo;
    private Text bombItemInfo;
    private Text heartItemInfo;
    private Text meatItemInfo;
    private GameObject touchSelected;
    private GameObject bombSelected;
    private GameObject coinsSelected;
    private GameObject heartSelected;
    private GameObject meatSelected;

    private GameObject modalPanelBlocker;

    private GameObject gemPanel;
    private Button gem20_BuyButton;
    private Button gem110_BuyButton;
    private Button gem230_BuyButton;
    private Button gem600_BuyButton;
    private Button exitButton;
    private Animator gemPanelAnim;

    private GameObject scantyPanel;
    private Text scantyTitle;
    private Text scantyDescription;
    private Button exitButton_scanty;
    private Animator scantyPanelAnim;

    private GameObject howToPlayPanel;
    private GameObject bombItemPanel;
    private GameObject heartItemPanel;
    private GameObject meatItemPanel;
    private GameObject GemsMoneyPanel;
    private Button leftArrow;
    private Button rightArrow;
    private Button tipsQuitButton;
    /// <summary>
    /// Index of the tips page on show. The arrow handlers keep it between TIPS_HOWTOPLAY and
    /// TIPS_GEMSITEM, and TipsButtonAction resets it to the first page each time tips open.
    /// </summary>
    private int selectedTips;

    private Text currentCoins;
    private Text currentGems;

    private GameManager gameManager;
    private SoundManager soundManager;
    /// <summary>
    /// The shop item whose selection marker is lit. The item button handlers set it and
    /// UpdateItemSelected reads it, so the last choice is shown again whenever the stage panel is
    /// re-entered.
    /// </summary>
    private int selectedItem;
    private PlayServiceCon playServiceCon;
    private InAppCon inappCon;
    private SocialCon socialCon;
    private SavedGameCon savedGameCon;

    private void Awake() {
        gameManager = GameManager.Instance;
        soundManager = SoundManager.Instance;
        // FindObjectOfType returns the first active object of that type in the loaded scenes, or
        // null when there is none. The handlers wired in EventSetup call into these four directly.
        playServiceCon = FindObjectOfType(typeof(PlayServiceCon)) as PlayServiceCon;
        inappCon = FindObjectOfType(typeof(InAppCon)) as InAppCon;
        socialCon = FindObjectOfType(typeof(SocialCon)) as SocialCon;
        savedGameCon = FindObjectOfType(typeof(SavedGameCon)) as SavedGameCon;

        //Setup compatible InApp product
        InAppCon.init();

        //Setup main items
        InitMain();

        //BGM play for main & failScore
        if (gameManager.stageMode != GameManager.StageMode.failScore) {
            // Any mode other than failScore plays the normal menu track, and the next block picks
            // the fail track, so exactly one of the two clips is set and played.
            soundManager.bgmSource.clip = soundManager.bgmUI;
            soundManager.BgmPlay();
        }

        if (gameManager.stageMode == GameManager.StageMode.failScore) {
            soundManager.bgmSource.clip = soundManager.bgmUIFail;
            soundManager.BgmPlay();
        }

        //Apply saved sound option
        if (gameManager.gameData.sound) {
            // The effect source is muted from the saved flag here, so sound effects follow the
            // setting even before the settings panel is opened.
            soundManager.effectSource.mute = false;
        } else {
            soundManager.effectSource.mute = true;
        }
    }

    /// <summary>
    /// Handles only the Android back key. It closes the top-most open modal first and otherwise
    /// steps back one screen, choosing the branch by the current stageMode.
    /// </summary>
    private void Update() {
        if (Application.platform == RuntimePlatform.Android) {
            //From main or score panel
            if (Input.GetKeyDown(KeyCode.Escape) && gameManager.stageMode == GameManager.StageMode.start) {
                // On the start screen the settings modal is checked before the quit modal. When
                // neither is open, the back key opens the quit prompt instead of leaving the app
                // directly.
                if (settingsModal.activeSelf)
                    SettingsExitButtonAction();
                else if (quitAppModal.activeSelf)
                    QuitAppCancelButtonAction();
                else
                    QuitAppModalAction();
            //From stage panel
            } else if (Input.GetKeyDown(KeyCode.Escape) && gameManager.stageMode == GameManager.StageMode.stage) {
                // The checks run from the top layer down. The gem store opens over the shop and
                // the scanty warning also sits over the shop, so each is closed before the layer
                // under it. With no modal open, the back key returns to the start screen.
                if (gemModal.activeSelf)
                    ExitButtonAction();
                else if (tipsModal.activeSelf)
                    MoveToStagePanel();
                else if (shopModal.activeSelf && !gemModal.activeSelf) {
                    // Inside the shop, a visible scanty warning is closed first. Otherwise the
                    // whole shop closes through MoveToStagePanel, which hides every stage modal at
                    // once.
                    if (scantyModal.activeSelf)
                        ScantyExitButtonAction();
                    else
                        MoveToStagePanel();
                }
                else
                    MoveToStartPanel();
            } else if (Input.GetKeyDown(KeyCode.Escape) && (gameManager.stageMode == GameManager.StageMode.clearScore ||
                gameManager.stageMode == GameManager.StageMode.failScore)) {
                // From either score screen the back key goes to the level map. It leaves the
                // current music as it is, whereas the Home and Next buttons switch back to the
                // menu track after a fail.
                MoveToStagePanel();
            }
        }
    }

    /// <summary>
    /// The call order is required. ModalPanelSetup starts every lookup from modals that the start
    /// and stage setups cached, PopulateLevel places buttons from levelPosition, EventSetup needs
    /// every button cached, and the final MoveTo call may centre the map using levelPosition. Any
    /// stageMode other than start, stage or failScore falls to the last branch and opens the clear
    /// screen.
    /// </summary>
    public void InitMain() {
        //Start panel default settings
        StartPanelSetup();

        //Stage panel default settings
        StagePanelSetup();

        //Score panel default settings
        ScorePanelSetup();

        //Modal panel default settings
        ModalPanelSetup();

        //Level's position
        LevelPositionSetup();

        //Populate level buttons
        PopulateLevel();

        //InApp buy button events
        EventSetup();

        //Modal shop panel default setting
        shopModal.SetActive(false);
        // Both shop layers start hidden, whatever their active state is in the scene.
        gemModal.SetActive(false);
        
        // The saved value is read as a tick count. A stored 0 gives DateTime.MinValue, which makes
        // the gap enormous, so the daily button shows.
        DateTime savedDailyAdsTime = new DateTime(gameManager.gameData.lastWatchedDailyAds);
        //Set daily ads watching time gap
        TimeSpan timeGap = DateTime.Now - savedDailyAdsTime;
        // The daily reward button shows only once 18 hours have passed. A watch 10 hours ago gives
        // TotalHours 10 and hides it, and a watch 20 hours ago shows it.
        if(timeGap.TotalHours < 18)
            dailyFreeGemsAds.gameObject.SetActive(false);
        else
            dailyFreeGemsAds.gameObject.SetActive(true); 

        //Move to saved panel
        if(gameManager.stageMode == GameManager.StageMode.start)
            MoveToStartPanel();
        else if(gameManager.stageMode == GameManager.StageMode.stage)
            MoveToStagePanel();
        else if(gameManager.stageMode == GameManager.StageMode.failScore)
            MoveToScorePanel(false);
        else
            MoveToScorePanel(true);
    }

    private void LevelPositionSetup() {
        // These are the map positions of the 60 level buttons in the content's local space,
        // indexed by level - 1. The count must match NUM_OF_LEVEL in PopulateLevel and the index
        // range used by ActiveStageCentering. Each step adds roughly 135-150 in y going up the map.
        levelPosition = new Vector3[]{
              new Vector3(283, 242, 0), new Vector3(287, 381, 0), new Vector3(305, 520, 0), new Vector3(327, 654, 0),new Vector3(345, 787, 0),
              new Vector3(281, 924, 0), new Vector3(226, 1058, 0), new Vector3(257, 1191, 0), new Vector3(332, 1326, 0), new Vector3(398, 1463, 0),
              new Vector3(438, 1599, 0), new Vector3(421, 1736, 0), new Vector3(386, 1873, 0), new Vector3(311, 2007, 0), new Vector3(206, 2144, 0),
              new Vector3(128, 2278, 0), new Vector3(149, 2414, 0), new Vector3(202, 2550, 0), new Vector3(275, 2683, 0), new Vector3(349, 2820, 0),
              new Vector3(393, 2961, 0), new Vector3(418, 3101, 0), new Vector3(414, 3242, 0), new Vector3(362, 3380, 0), new Vector3(307, 3519, 0),
              new Vector3(263, 3656, 0), new Vector3(227, 3794, 0), new Vector3(260, 3932, 0), new Vector3(300, 4067, 0), new Vector3(351, 4208, 0),
              new Vector3(398, 4350, 0), new Vector3(426, 4497, 0), new Vector3(405, 4641, 0), new Vector3(306, 4784, 0), new Vector3(216, 4920, 0),
              new Vector3(146, 5057, 0), new Vector3(131, 5200, 0), new Vector3(136, 5341, 0), new Vector3(168, 5487, 0), new Vector3(254, 5627, 0),
              new Vector3(354, 5769, 0), new Vector3(413, 5911, 0), new Vector3(441, 6059, 0), new Vector3(426, 6199, 0), new Vector3(394, 6339, 0),
              new Vector3(321, 6475, 0), new Vector3(252, 6614, 0), new Vector3(187, 6750, 0), new Vector3(165, 6889, 0), new Vector3(167, 7030, 0),
              new Vector3(238, 7168, 0), new Vector3(292, 7309, 0), new Vector3(350, 7456, 0), new Vector3(401, 7596, 0), new Vector3(433, 7732, 0),
              new Vector3(444, 7870, 0), new Vector3(368, 8006, 0), new Vector3(319, 8147, 0), new Vector3(308, 8293, 0), new Vector3(295, 8442, 0)};
    }

    /// <summary>
    /// Child 0 of startPanel is never read. Indices 1 to 12 must stay in this order, because each
    /// field is taken purely by position.
    /// </summary>
    private void StartPanelSetup() {
        //Start panel view item settings
        startButton = startPanel.transform.GetChild(1).GetComponent<Button>();
        creditsButton = startPanel.transform.GetChild(2).GetComponent<Button>();
        settingsButton = startPanel.transform.GetChild(3).GetComponent<Button>();
        leaderBoardButton = startPanel.transform.GetChild(4).GetComponent<Button>();
        achievementsButton = startPanel.transform.GetChild(5).GetComponent<Button>();
        twitterButton = startPanel.transform.GetChild(6).GetComponent<Button>();
        facebookButton = startPanel.transform.GetChild(7).GetComponent<Button>();
        dailyFreeGemsAds = startPanel.transform.GetChild(8).GetComponent<Button>();

        //Settings modal panel view item settings
        settingsModal = startPanel.transform.GetChild(9).gameObject;
        // The settings widgets sit under the modal's first child, the animated panel that
        // ModalPanelSetup later caches as settingsPanel.
        musicButton = settingsModal.transform.GetChild(0).GetChild(1).GetComponent<Button>();
        soundButton = settingsModal.transform.GetChild(0).GetChild(2).GetComponent<Button>();
        // Child 0 of each toggle button is an off marker: it is shown when the saved flag is false
        // and hidden when it is true. The music and sound listeners in EventSetup keep it in step
        // after each toggle.
        if (gameManager.gameData.bgm) {
            musicButton.transform.GetChild(0).gameObject.SetActive(false);
        } else {
            musicButton.transform.GetChild(0).gameObject.SetActive(true);
        }
        if (gameManager.gameData.sound) {
            soundButton.transform.GetChild(0).gameObject.SetActive(false);
        } else {
            soundButton.transform.GetChild(0).gameObject.SetActive(true);
        }
        cloudUploadButton = settingsModal.transform.GetChild(0).GetChild(3).GetComponent<Button>();
        cloudDownloadButton = settingsModal.transform.GetChild(0).GetChild(4).GetComponent<Button>();
        settingsExitButton = settingsModal.transform.GetChild(0).GetChild(5).GetComponent<Button>();
        //Quit modal panel view item settings
        quitAppModal = startPanel.transform.GetChild(10).gameObject;
        quitYes = quitAppModal.transform.GetChild(0).GetChild(2).GetComponent<Button>();
        quitCancel = quitAppModal.transform.GetChild(0).GetChild(3).GetComponent<Button>();

        //FreeGems modal panel view item settings
        freeGemsModal = startPanel.transform.GetChild(11).gameObject;
        // The free gems popup, like the settings and quit popups, keeps its widgets under its
        // first child, the panel that gets animated.
        freeGemsExitButton = freeGemsModal.transform.GetChild(0).GetChild(3).GetComponent<Button>();
        
        //Loading modal panel view item settings
        loadingModal = startPanel.transform.GetChild(12).gameObject;
        // loadingModal is taken from child 12 and loading is its first child, replacing whatever
        // the Inspector assigned.
        loading = loadingModal.transform.GetChild(0).gameObject;
    }

    /// <summary>
    /// Caches the map scroll view, the three stage buttons, the counters and the four stage modals.
    /// It also resets the shop selection to the tap item and the tips page to the first one each
    /// time it runs.
    /// </summary>
    private void StagePanelSetup() {
        //ScrollView settings
        scrollView = stagePanel.transform.GetChild(0).gameObject;
        homeButton = stagePanel.transform.GetChild(1).GetComponent<Button>();
        shopButton = stagePanel.transform.GetChild(2).GetComponent<Button>();
        tipsButton = stagePanel.transform.GetChild(3).GetComponent<Button>();
        shopModal = stagePanel.transform.GetChild(4).gameObject;
        gemModal = stagePanel.transform.GetChild(5).gameObject;
        // Both counters live under child 6. They are refreshed from gameData on every entry to the
        // stage panel and after each purchase, not bound to the data.
        currentCoins = stagePanel.transform.GetChild(6).GetChild(2).GetComponent<Text>();
        currentGems = stagePanel.transform.GetChild(6).GetChild(3).GetComponent<Text>();
        scantyModal = stagePanel.transform.GetChild(7).gameObject;
        tipsModal = stagePanel.transform.GetChild(8).gameObject;
        selectedItem = Constants.TOUCH;
        selectedTips = Constants.TIPS_HOWTOPLAY;
    }

    /// <summary>
    /// Home and Next sit directly under scorePanel, outside the clear and fail panels, so one pair
    /// of buttons serves both outcomes and their listeners branch on stageMode. The three counters
    /// start at 0 so each count-up begins from a blank value.
    /// </summary>
    private void ScorePanelSetup() {
        clearPanel = scorePanel.transform.GetChild(0).gameObject;
        scoreDigit = clearPanel.transform.GetChild(1).GetChild(1).GetComponent<Text>();
        coinsDigit = clearPanel.transform.GetChild(2).GetChild(1).GetComponent<Text>();
        watchVideoDoubleCoins = clearPanel.transform.GetChild(3).GetComponent<Button>();
        failPanel = scorePanel.transform.GetChild(1).gameObject;
        bonusCoinsDigit = failPanel.transform.GetChild(1).GetChild(1).GetComponent<Text>();
        homeButton_score = scorePanel.transform.GetChild(2).GetComponent<Button>();
        nextButton_score = scorePanel.transform.GetChild(3).GetComponent<Button>();
        scoreDigit.text = 0.ToString();
        coinsDigit.text = 0.ToString();
        bonusCoinsDigit.text = 0.ToString();
    }

    /// <summary>
    /// Must run after StartPanelSetup and StagePanelSetup, since every lookup here starts from a
    /// modal those methods cached. Each popup panel's Animator is stored so its show and hide can
    /// be driven through the isHidden bool.
    /// </summary>
    private void ModalPanelSetup() {
        settingsPanel = settingsModal.transform.GetChild(0).gameObject;
        settingsPanelAnim = settingsPanel.GetComponent<Animator>();
        quitAppPanel = quitAppModal.transform.GetChild(0).gameObject;
        quitAppPanelAnim = quitAppPanel.GetComponent<Animator>();
        freeGemsPanel = freeGemsModal.transform.GetChild(0).gameObject;
        freeGemsPanelAnim = freeGemsPanel.GetComponent<Animator>();

        itemTitle = shopModal.transform.GetChild(0).GetChild(0).GetComponent<Text>();
        itemDescription = shopModal.transform.GetChild(0).GetChild(1).GetComponent<Text>();
        itemBuyButton = shopModal.transform.GetChild(0).GetChild(2).GetComponent<Button>();
        // The price icon and price text share child 3 of the detail area, as its first and second
        // children.
        itemPriceIcon = shopModal.transform.GetChild(0).GetChild(3).GetChild(0).GetComponent<Image>();
        itemPrice = shopModal.transform.GetChild(0).GetChild(3).GetChild(1).GetComponent<Text>();
        touchItemButton = shopModal.transform.GetChild(1).GetComponent<Button>();
        bombItemButton = shopModal.transform.GetChild(2).GetComponent<Button>();
        coinsItemButton = shopModal.transform.GetChild(3).GetComponent<Button>();
        heartItemButton = shopModal.transform.GetChild(4).GetComponent<Button>();
        meatItemButton = shopModal.transform.GetChild(5).GetComponent<Button>();
        moreGemButton = shopModal.transform.GetChild(6).GetComponent<Button>();
        doneButton = shopModal.transform.GetChild(7).GetComponent<Button>();
        touchItemInfo = touchItemButton.transform.GetChild(1).GetChild(0).GetComponent<Text>();
        touchSelected = touchItemButton.transform.GetChild(0).gameObject;
        bombItemInfo = bombItemButton.transform.GetChild(1).GetChild(0).GetComponent<Text>();
        bombSelected = bombItemButton.transform.GetChild(0).gameObject;
        // The coins item has only a selection marker and no count text, so no info label is cached
        // for it.
        coinsSelected = coinsItemButton.transform.GetChild(0).gameObject;
        heartItemInfo = heartItemButton.transform.GetChild(1).GetChild(0).GetComponent<Text>();
        heartSelected = heartItemButton.transform.GetChild(0).gameObject;
        meatItemInfo = meatItemButton.transform.GetChild(1).GetChild(0).GetComponent<Text>();
        meatSelected = meatItemButton.transform.GetChild(0).gameObject;

        gemPanel = gemModal.transform.GetChild(0).gameObject;
        gem20_BuyButton = gemPanel.transform.GetChild(0).GetComponent<Button>();
        gem110_BuyButton = gemPanel.transform.GetChild(1).GetComponent<Button>();
        gem230_BuyButton = gemPanel.transform.GetChild(2).GetComponent<Button>();
        gem600_BuyButton = gemPanel.transform.GetChild(3).GetComponent<Button>();
        exitButton = gemPanel.transform.GetChild(4).GetComponent<Button>();
        gemPanelAnim = gemPanel.GetComponent<Animator>();

        scantyPanel = scantyModal.transform.GetChild(0).gameObject;
        scantyTitle = scantyPanel.transform.GetChild(0).GetComponent<Text>();
        scantyDescription = scantyPanel.transform.GetChild(1).GetComponent<Text>();
        exitButton_scanty = scantyPanel.transform.GetChild(2).GetComponent<Button>();
        scantyPanelAnim = scantyPanel.GetComponent<Animator>();

        howToPlayPanel = tipsModal.transform.GetChild(0).gameObject;
        bombItemPanel = tipsModal.transform.GetChild(1).gameObject;
        heartItemPanel = tipsModal.transform.GetChild(2).gameObject;
        meatItemPanel = tipsModal.transform.GetChild(3).gameObject;
        GemsMoneyPanel = tipsModal.transform.GetChild(4).gameObject;
        leftArrow = tipsModal.transform.GetChild(5).GetComponent<Button>();
        rightArrow = tipsModal.transform.GetChild(6).GetComponent<Button>();
        tipsQuitButton = tipsModal.transform.GetChild(7).GetComponent<Button>();

        // Both arrows start disabled. TipsPanelAction enables the right ones for the page shown
        // when tips open.
        leftArrow.interactable = false;
        rightArrow.interactable = false;
    }

    /// <summary>
    /// Loops NUM_OF_LEVEL times, reading levelList[i] and levelPosition[i], so both must hold at
    /// least that many entries.
    /// </summary>
    private void PopulateLevel() {
        //Load level button prefab, Set active, Setting item, Create button, Set on screen
        for (int i = 0; i < Constants.NUM_OF_LEVEL; i++) {
            // The object returned by Resources.Load has its children toggled before Instantiate,
            // so the copy is created already in that state.
            GameObject tempButton = Resources.Load<GameObject>(Constants.UI_PREFAB_FOLDER + "LevelButton");
            // Children by index: 0 is cleared art, 1 uncleared art, 2 locked art, 3 the level
            // number text and 4 the clickable Button. A cleared level shows 0, 3 and 4 and points
            // the button's target graphic at art 0, so the press tint follows the visible image.
            if (gameManager.gameData.levelList[i].active) {
                if (gameManager.gameData.levelList[i].isCleared) {
                    tempButton.transform.GetChild(0).gameObject.SetActive(true);
                    tempButton.transform.GetChild(1).gameObject.SetActive(false);
                    tempButton.transform.GetChild(2).gameObject.SetActive(false);
                    tempButton.transform.GetChild(3).gameObject.SetActive(true);
                    tempButton.transform.GetChild(4).gameObject.SetActive(true);
                    tempButton.transform.GetChild(4).GetComponent<Button>().targetGraphic = tempButton.transform.GetChild(0).GetComponent<Image>();
                } else {
                    // An open but uncleared level shows art 1 instead of 0, and the button tints
                    // that image.
                    tempButton.transform.GetChild(0).gameObject.SetActive(false);
                    tempButton.transform.GetChild(1).gameObject.SetActive(true);
                    tempButton.transform.GetChild(2).gameObject.SetActive(false);
                    tempButton.transform.GetChild(3).gameObject.SetActive(true);
                    tempButton.transform.GetChild(4).gameObject.SetActive(true);
                    tempButton.transform.GetChild(4).GetComponent<Button>().targetGraphic = tempButton.transform.GetChild(1).GetComponent<Image>();
                }
            } else {
                // A locked level shows only the lock art. Its number and button stay hidden, and
                // the check below skips its text and listener.
                tempButton.transform.GetChild(0).gameObject.SetActive(false);
                tempButton.transform.GetChild(1).gameObject.SetActive(false);
                tempButton.transform.GetChild(2).gameObject.SetActive(true);
                tempButton.transform.GetChild(3).gameObject.SetActive(false);
                tempButton.transform.GetChild(4).gameObject.SetActive(false);
            }

            GameObject temp = Instantiate(tempButton);
            if (gameManager.gameData.levelList[i].active) {
                // Level numbers are 1-based: i = 0 shows and loads level 1.
                temp.transform.GetChild(3).GetComponent<Text>().text = (i + 1).ToString();
                // Passing i + 1 as a parameter gives each listener its own copy of the number, so
                // every button loads its own level rather than a shared loop value.
                LevelButtonEventSetup(temp.transform.GetChild(4).gameObject, i + 1);
            }
            // localPosition is set while the copy has no parent. SetParent with worldPositionStays
            // false then keeps those values as local ones, so the button lands at levelPosition[i]
            // in the scroll content's space.
            temp.transform.localPosition = levelPosition[i];
            temp.transform.SetParent(scrollView.transform.GetChild(0), false);
        }
    }

    /// <summary>
    /// Writing stageMode here is what makes the back key in Update, and any later read of the mode,
    /// treat the start screen as current.
    /// </summary>
    private void MoveToStartPanel() {
        gameManager.stageMode = GameManager.StageMode.start;
        startPanel.SetActive(true);
        stagePanel.SetActive(false);
        scorePanel.SetActive(false);
    }

    /// <summary>
    /// Hides every stage modal, so entering always shows the bare map. It then restores the item
    /// marker, centres the map on the next level and refreshes the counters from gameData.
    /// </summary>
    private void MoveToStagePanel() {
        gameManager.stageMode = GameManager.StageMode.stage;
        startPanel.SetActive(false);
        stagePanel.SetActive(true);
        scorePanel.SetActive(false);
        shopModal.SetActive(false);
        gemModal.SetActive(false);
        scantyModal.SetActive(false);
        tipsModal.SetActive(false);

        UpdateItemSelected();
        ActiveStageCentering();

        currentCoins.text = gameManager.gameData.coins.ToString();
        currentGems.text = gameManager.gameData.jewel.ToString();
        // Tap is the only item with levels. At NUM_OF_ITEMLEVEL its label reads MAX; otherwise it
        // reads LV. followed by the level, so level 3 shows LV.3. Bomb, heart and meat show their
        // owned counts.
        if (gameManager.gameData.itemInfo[Constants.TOUCH].level == Constants.NUM_OF_ITEMLEVEL)
            touchItemInfo.text = "MAX";
        else
            touchItemInfo.text = "LV." + gameManager.gameData.itemInfo[Constants.TOUCH].level.ToString();
        bombItemInfo.text = gameManager.gameData.itemInfo[Constants.BOMB].number.ToString();
        heartItemInfo.text = gameManager.gameData.itemInfo[Constants.HEART].number.ToString();
        meatItemInfo.text = gameManager.gameData.itemInfo[Constants.MEAT].number.ToString();
    }

    /// <summary>
    /// stageClear picks the clear or fail layout and sets stageMode to clearScore or failScore. The
    /// Home, Next and back handlers and the double-coins animation read that mode later.
    /// </summary>
    private void MoveToScorePanel(bool stageClear) {
        startPanel.SetActive(false);
        stagePanel.SetActive(false);
        scorePanel.SetActive(true);

        if (stageClear) {
            gameManager.stageMode = GameManager.StageMode.clearScore;
            failPanel.SetActive(false);
            clearPanel.SetActive(true);
            // The double-coins button is shown again on each clear. WatchVideoActionForDoubleCoins
            // hides it after a successful ad, so the bonus is taken at most once per visit.
            watchVideoDoubleCoins.gameObject.SetActive(true);
            // The run's coins are not added here. CoinDigitAnim adds them to gameData after the
            // score count-up finishes.
            StartCoroutine(CoinDigitAnim());

            //Total zombie kill update
            gameManager.UpdateTotalScore();
            gameManager.UpdateTotalZombieKill();

            //Update social score
            playServiceCon.submitScore();

            //Report achievements
            // total kill
            if (gameManager.gameData.totalZombieKill >= 3800) {
                // Only the highest tier reached is reported on each clear. A total of 1000 kills
                // first matches the 900 check, so KILL_900_ZOMBIES is reported and the lower tiers
                // are skipped.
                playServiceCon.reportAchievement(Constants.KILL_3800_ZOMBIES);
            } else if (gameManager.gameData.totalZombieKill >= 2500) {
                playServiceCon.reportAchievement(Constants.KILL_2500_ZOMBIES);
            } else if (gameManager.gameData.totalZombieKill >= 1700) {
                playServiceCon.reportAchievement(Constants.KILL_1700_ZOMBIES);
            } else if (gameManager.gameData.totalZombieKill >= 1300) {
                playServiceCon.reportAchievement(Constants.KILL_1300_ZOMBIES);
            } else if (gameManager.gameData.totalZombieKill >= 900) {
                playServiceCon.reportAchievement(Constants.KILL_900_ZOMBIES);
            } else if (gameManager.gameData.totalZombieKill >= 500) {
                playServiceCon.reportAchievement(Constants.KILL_500_ZOMBIES);
            } else if (gameManager.gameData.totalZombieKill >= 300) {
                playServiceCon.reportAchievement(Constants.KILL_300_ZOMBIES);
            } else if (gameManager.gameData.totalZombieKill >= 100) {
                playServiceCon.reportAchievement(Constants.KILL_100_ZOMBIES);
            }
            // certain level
            if (gameManager.gameData.nextLevel == 11) {
                // These fire only when nextLevel equals exactly 11, 21, 31, 41 or 51 after this
                // clear; any other value reports none of them.
                playServiceCon.reportAchievement(Constants.REACH_SWAMP);
            }
            if (gameManager.gameData.nextLevel == 21) {
                playServiceCon.reportAchievement(Constants.REACH_CITY);
            }
            if (gameManager.gameData.nextLevel == 31) {
                playServiceCon.reportAchievement(Constants.REACH_DESERT);
            }
            if (gameManager.gameData.nextLevel == 41) {
                playServiceCon.reportAchievement(Constants.REACH_RURAL);
            }
            if (gameManager.gameData.nextLevel == 51) {
                playServiceCon.reportAchievement(Constants.REACH_CEMETERY);
            }
        } else {
            gameManager.stageMode = GameManager.StageMode.failScore;
            failPanel.SetActive(true);
            clearPanel.SetActive(false);
            // A failed run shows only the bonus coins counter, and the coroutine also credits
            // those coins.
            StartCoroutine(BonusDigitAnim());
        }
    }

    /// <summary>
    /// Credits coinsFromGame first, then counts the label up in steps sized by the amount. It
    /// finishes on the exact value because the step can skip past it. For 350 coins the step is 20,
    /// so the label shows 0, 20 and so on up to 340, then 350.
    /// </summary>
    IEnumerator BonusDigitAnim() {
        //Update coins
        gameManager.UpdateItemCoins(gameManager.coinsFromGame);

        //Digit animation
        int incre;
        if (gameManager.coinsFromGame > 1000)
            incre = 100;
        else if (gameManager.coinsFromGame > 100)
            incre = 20;
        else
            incre = 10;
        // With 0 coins the loop still runs once and shows 0. Each step waits at least one frame,
        // so 5000 coins at a step of 100 takes 51 steps.
        for (int i = 0; i <= gameManager.coinsFromGame; i += incre) {
            yield return new WaitForSeconds(0.01f);
            bonusCoinsDigit.text = i.ToString();
            // Each step starts a separate coin sound coroutine, so the count never waits on the
            // sound.
            StartCoroutine(CoinsAnimSound());
        }
        //Exact digit
        bonusCoinsDigit.text = gameManager.coinsFromGame.ToString();
        StartCoroutine(CoinsAnimSound());
    }

    /// <summary>
    /// Uses the same step rule as the coin count-ups but on gameManager.score. It changes no saved
    /// data, only the scoreDigit text.
    /// </summary>
    IEnumerator ScoreDigitAnim() {
        int incre;
        if (gameManager.score > 1000)
            incre = 100;
        else if (gameManager.score > 100)
            incre = 20;
        else
            incre = 10;
        for (int i = 0; i <= gameManager.score; i += incre) {
            yield return new WaitForSeconds(0.01f);
            scoreDigit.text = i.ToString();
            StartCoroutine(CoinsAnimSound());
        }
        scoreDigit.text = gameManager.score.ToString();
        StartCoroutine(CoinsAnimSound());
    }

    /// <summary>
    /// yield return StartCoroutine makes this wait until the score count-up ends. The two counters
    /// therefore animate one after the other, and the coins reach the saved total only once the
    /// score has finished.
    /// </summary>
    IEnumerator CoinDigitAnim() {
        //Score digit animation
        yield return StartCoroutine(ScoreDigitAnim());

        //Update coins
        gameManager.UpdateItemCoins(gameManager.coinsFromGame);

        //Digit animation
        int incre;
        if (gameManager.coinsFromGame > 1000)
            incre = 100;
        else if (gameManager.coinsFromGame > 100)
            incre = 20;
        else
            incre = 10;
        for (int i = 0; i <= gameManager.coinsFromGame; i += incre) {
            yield return new WaitForSeconds(0.01f);
            coinsDigit.text = i.ToString();
            StartCoroutine(CoinsAnimSound());
        }
        //Exact digit
        coinsDigit.text = gameManager.coinsFromGame.ToString();
        StartCoroutine(CoinsAnimSound());
    }

    /// <summary>
    /// Turns on exactly one selection marker for selectedItem. A value that matches no case leaves
    /// all markers as they were.
    /// </summary>
    private void UpdateItemSelected() {
        switch (selectedItem) {
            case Constants.TOUCH:
                touchSelected.SetActive(true);
                bombSelected.SetActive(false);
                coinsSelected.SetActive(false);
                heartSelected.SetActive(false);
                meatSelected.SetActive(false);
                break;
            case Constants.BOMB:
                touchSelected.SetActive(false);
                bombSelected.SetActive(true);
                coinsSelected.SetActive(false);
                heartSelected.SetActive(false);
                meatSelected.SetActive(false);
                break;
            case Constants.HEART:
                touchSelected.SetActive(false);
                bombSelected.SetActive(false);
                coinsSelected.SetActive(false);
                heartSelected.SetActive(true);
                meatSelected.SetActive(false);
                break;
            case Constants.MEAT:
                touchSelected.SetActive(false);
                bombSelected.SetActive(false);
                coinsSelected.SetActive(false);
                heartSelected.SetActive(false);
                meatSelected.SetActive(true);
                break;
            case Constants.COINS:
                touchSelected.SetActive(false);
                bombSelected.SetActive(false);
                coinsSelected.SetActive(true);
                heartSelected.SetActive(false);
                meatSelected.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// The modal must be active before its Animator can play. The Animator is re-enabled on each
    /// open, and isHidden false drives it to the shown state.
    /// </summary>
    private void SettingsModalAction() {
        settingsModal.SetActive(true);

        settingsPanelAnim.enabled = true;
        settingsPanelAnim.SetBool("isHidden", false);
    }

    private void SettingsExitButtonAction() {
        StartCoroutine(SettingsExitButtonActionDelay());
    }

    /// <summary>
    /// Setting isHidden true plays the hide animation. The 0.3-second wait lets it run before the
    /// modal is deactivated, since deactivating first would cut it off.
    /// </summary>
    IEnumerator SettingsExitButtonActionDelay() {
        settingsPanelAnim.enabled = true;
        settingsPanelAnim.SetBool("isHidden", true);

        yield return new WaitForSeconds(0.3f);

        settingsModal.SetActive(false);
    }

    /// <summary>
    /// Update is the only caller here, so the popup sound is played in this method rather than by a
    /// button listener.
    /// </summary>
    private void QuitAppModalAction() {
        soundManager.PopupSound();
        quitAppModal.SetActive(true);
        quitAppPanelAnim.enabled = true;
        quitAppPanelAnim.SetBool("isHidden", false);
    }

    private void QuitAppCancelButtonAction() {
        StartCoroutine(QuitAppCancelButtonActionDelay());
    }

    /// <summary>
    /// Same close sequence as the settings popup: hide animation, 0.3 seconds, then the quit modal
    /// is deactivated.
    /// </summary>
    IEnumerator QuitAppCancelButtonActionDelay() {
        quitAppPanelAnim.enabled = true;
        quitAppPanelAnim.SetBool("isHidden", true);

        yield return new WaitForSeconds(0.3f);

        quitAppModal.SetActive(false);
    }

    /// <summary>
    /// Scrolls the map so the next playable level is in view by moving the content to minus that
    /// level's y, clamped to the range 640 to 8000. Level 1 (y 242) gives -640, level 10 (y 1463)
    /// gives -1463, and level 58 (y 8147) gives -8000.
    /// </summary>
    private void ActiveStageCentering() {
        // A temporary object converts the offset. Its position is set while it has no parent,
        // SetParent with worldPositionStays false keeps that as a local offset under the scroll
        // view, and the resulting world position is copied to the content.
        GameObject targetPosition = new GameObject("ScaleForm");

        // nextLevel is 1-based and indexes the 60-entry position table; it is 61 once every
        // level is cleared, and then the map centres on level 60.
        Vector3 activeLevelPos = levelPosition[Mathf.Min(gameManager.gameData.nextLevel, Constants.NUM_OF_LEVEL) - 1];
        Vector3 stagePos;
        float yPos = activeLevelPos.y;
        if (yPos > 640f && yPos < 8000f) {
            stagePos = new Vector3(0, activeLevelPos.y * -1, 0);
        } else if (yPos <= 640) {
            stagePos = new Vector3(0, -640, 0);
        } else {
            stagePos = new Vector3(0, -8000, 0);
        }
        targetPosition.transform.position = stagePos;
        targetPosition.transform.SetParent(scrollView.transform, false);
        scrollView.transform.GetChild(0).position = targetPosition.transform.position;
        // Destroy takes effect later in the frame, after the position has already been copied, so
        // the temporary object never stays in the scene.
        Destroy(targetPosition);
    }

    /// <summary>
    /// Opening the shop always starts on the tap item, which resets the selection, title, price and
    /// buy listener.
    /// </summary>
    private void ShopButtonAction() {
        shopModal.SetActive(true);
        TouchItemButtonAction();
    }

    /// <summary>
    /// Tips always open on the first page, and the page is laid out before the modal is made
    /// visible.
    /// </summary>
    private void TipsButtonAction() {
        selectedTips = Constants.TIPS_HOWTOPLAY;
        TipsPanelAction();
        tipsModal.SetActive(true);
    }

    /// <summary>
    /// Shows one of five pages for selectedTips and sets the arrows. The first page disables left,
    /// the last disables right, and the middle pages enable both. A value matching no case changes
    /// nothing.
    /// </summary>
    private void TipsPanelAction() {
        switch (selectedTips) {
            case Constants.TIPS_HOWTOPLAY:
                howToPlayPanel.SetActive(true);
                bombItemPanel.SetActive(false);
                heartItemPanel.SetActive(false);
                meatItemPanel.SetActive(false);
                GemsMoneyPanel.SetActive(false);
                leftArrow.interactable = false;
                rightArrow.interactable = true;
                break;
            case Constants.TIPS_BOMBITEM:
                howToPlayPanel.SetActive(false);
                bombItemPanel.SetActive(true);
                heartItemPanel.SetActive(false);
                meatItemPanel.SetActive(false);
                GemsMoneyPanel.SetActive(false);
                leftArrow.interactable = true;
                rightArrow.interactable = true;
                break;
            case Constants.TIPS_HEARTITEM:
                howToPlayPanel.SetActive(false);
                bombItemPanel.SetActive(false);
                heartItemPanel.SetActive(true);
                meatItemPanel.SetActive(false);
                GemsMoneyPanel.SetActive(false);
                leftArrow.interactable = true;
                rightArrow.interactable = true;
                break;
            case Constants.TIPS_MEATITEM:
                howToPlayPanel.SetActive(false);
                bombItemPanel.SetActive(false);
                heartItemPanel.SetActive(false);
                meatItemPanel.SetActive(true);
                GemsMoneyPanel.SetActive(false);
                leftArrow.interactable = true;
                rightArrow.interactable = true;
                break;
            case Constants.TIPS_GEMSITEM:
                howToPlayPanel.SetActive(false);
                bombItemPanel.SetActive(false);
                heartItemPanel.SetActive(false);
                meatItemPanel.SetActive(false);
                GemsMoneyPanel.SetActive(true);
                leftArrow.interactable = true;
                rightArrow.interactable = false;
                break;
        }
    }

    /// <summary>
    /// Closing the tips re-centres the map on the next level.
    /// </summary>
    private void tipsQuitAction() {
        tipsModal.SetActive(false);
        ActiveStageCentering();
    }

    /// <summary>
    /// Steps one page forward and stops at TIPS_GEMSITEM. Stepping by one relies on the tip
    /// constants being consecutive values.
    /// </summary>
    private void rightArrowAction() {
        if (selectedTips < Constants.TIPS_GEMSITEM)
            selectedTips++;
        TipsPanelAction();
    }

    /// <summary>
    /// Steps one page back and stops at TIPS_HOWTOPLAY. The page is redrawn even when it is already
    /// the first.
    /// </summary>
    private void leftArrowAction() {
        if (selectedTips > Constants.TIPS_HOWTOPLAY)
            selectedTips--;
        TipsPanelAction();
    }

    /// <summary>
    /// Fills the shop detail area for the tap upgrade and rebinds the shared buy button.
    /// RemoveAllListeners runs first in both branches, so the button never holds the previous
    /// item's purchase handler.
    /// </summary>
    private void TouchItemButtonAction() {
        selectedItem = Constants.TOUCH;
        UpdateItemSelected();

        itemTitle.text = "TAP";

        // At max level the price is hidden and the buy button is left with no listener, so
        // pressing it does nothing.
        if (gameManager.gameData.itemInfo[Constants.TOUCH].level == Constants.NUM_OF_ITEMLEVEL) {
            itemDescription.text = "You got the maximum level!!!";
            touchItemInfo.text = "MAX";
            itemPriceIcon.enabled = false;
            itemPrice.enabled = false;
            itemBuyButton.onClick.RemoveAllListeners();
        } else {
            itemDescription.text = "Level up your tap power\nto defeat the malicious\nzombies";
            itemBuyButton.onClick.RemoveAllListeners();
            itemBuyButton.onClick.AddListener(() => TouchBuyButtonAction());
            itemPriceIcon.sprite = Resources.Load<Sprite>(Constants.IMAGES_FOLDER + "icon_coin");
            DeserializedItemLevels DesItemLevels = gameManager.levelsLoader.deserializedItemLevels;
            int level = gameManager.gameData.itemInfo[Constants.TOUCH].level;
            // levels is indexed by the current level minus one, so at level 1 the price shown for
            // the next upgrade is levels[0].touchPrice.
            itemPrice.text = DesItemLevels.levels[level - 1].touchPrice.ToString();
        }
    }

    /// <summary>
    /// Reads the price again at purchase time from the loaded level data, rather than from the
    /// label.
    /// </summary>
    private void TouchBuyButtonAction() {
        //Zero if not exist
        DeserializedItemLevels DesItemLevels = gameManager.levelsLoader.deserializedItemLevels;
        int level = gameManager.gameData.itemInfo[Constants.TOUCH].level;
        // A null price counts as 0. Any other text goes through int.Parse, which throws on
        // non-numeric text.
        int touchPrice = toIntZeroIfNull(DesItemLevels.levels[level - 1].touchPrice);

        //Scanty check
        if (touchPrice > gameManager.gameData.coins) {
            ScantyPanelAction(Constants.TOUCH);
        } else {
            //Buy & upgrade
            soundManager.BuySound();
            // The level is raised before the coins are taken. Both changes go through GameManager,
            // and the labels are refreshed from gameData afterwards.
            gameManager.UpdateItemTouch();
            gameManager.UpdateItemCoins(-touchPrice);
            currentCoins.text = gameManager.gameData.coins.ToString();
            if (gameManager.gameData.itemInfo[Constants.TOUCH].level == Constants.NUM_OF_ITEMLEVEL) {
                itemDescription.text = "You got the maximum level!!!";
                touchItemInfo.text = "MAX";
                itemPriceIcon.enabled = false;
                itemPrice.enabled = false;
                itemBuyButton.onClick.RemoveAllListeners();
            } else {
                touchItemInfo.text = "LV." + gameManager.gameData.itemInfo[Constants.TOUCH].level.ToString();
                //Info text  update
                level = gameManager.gameData.itemInfo[Constants.TOUCH].level;
                // The raised level picks the next price: going from level 2 to 3 shows
                // levels[2].touchPrice.
                itemPrice.text = DesItemLevels.levels[level - 1].touchPrice.ToString();
            }
        }
    }

    //Action button
    private void BombItemButtonAction() {
        // Bomb, heart and meat each have one flat price taken from levels[0], whatever the tap
        // level is.
        selectedItem = Constants.BOMB;
        UpdateItemSelected();

        itemTitle.text = "BOMB";
        itemDescription.text = "A powerful blast\nthat will blow away\nmany zombies at once";
        itemBuyButton.onClick.RemoveAllListeners();
        itemBuyButton.onClick.AddListener(() => BombBuyButtonAction());
        // The price text and icon are re-enabled because they are shared by every item and the tap
        // item hides them at max level.
        if (!itemPrice.enabled) {
            itemPrice.enabled = true;
        }
        if (!itemPriceIcon.enabled) {
            itemPriceIcon.enabled = true;
        }
        DeserializedItemLevels DesItemLevels = gameManager.levelsLoader.deserializedItemLevels;
        itemPriceIcon.sprite = Resources.Load<Sprite>(Constants.IMAGES_FOLDER + "icon_coin");
        itemPrice.text = DesItemLevels.levels[0].bombPrice.ToString();
    }

    private void BombBuyButtonAction() {
        DeserializedItemLevels DesItemLevels = gameManager.levelsLoader.deserializedItemLevels;
        // Same rule as the tap item: a null price is read as 0, and the buy goes through when the
        // price is no more than the coins held.
        int bombPrice = toIntZeroIfNull(DesItemLevels.levels[0].bombPrice);

        //Scanty check
        if (bombPrice > gameManager.gameData.coins) {
            ScantyPanelAction(Constants.BOMB);
        } else {
            //Buy & upgrade
            soundManager.BuySound();
            // Each purchase adds one unit; the count shown comes from itemInfo[Constants.BOMB].
            gameManager.UpdateItemBomb(1);
            gameManager.UpdateItemCoins(-bombPrice);
            currentCoins.text = gameManager.gameData.coins.ToString();

            //Info text update
            bombItemInfo.text = gameManager.gameData.itemInfo[Constants.BOMB].number.ToString();
        }
    }

    //Action button
    private void CoinsItemButtonAction() {
        // Coins are bought with gems, so this item switches the price icon to the gem sprite,
        // while the other items use the coin sprite.
        selectedItem = Constants.COINS;
        UpdateItemSelected();

        itemTitle.text = "COINS";
        itemDescription.text = "8000 Coins to purchase\nawesome and exciting items";
        itemBuyButton.onClick.RemoveAllListeners();
        itemBuyButton.onClick.AddListener(() => CoinsBuyButtonAction());
        if (!itemPrice.enabled) {
            itemPrice.enabled = true;
        }
        if (!itemPriceIcon.enabled) {
            itemPriceIcon.enabled = true;
        }
        itemPriceIcon.sprite = Resources.Load<Sprite>(Constants.IMAGES_FOLDER + "icon_gem");
        // This is a fixed exchange of 10 gems for 8000 coins.
        itemPrice.text = Constants.COIN_GEM_PRICE.ToString();
    }

    /// <summary>
    /// The check is against jewel, the gem balance. A shortfall opens the gem-shortage message by
    /// passing Constants.COINS.
    /// </summary>
    private void CoinsBuyButtonAction() {
        //Scanty check
        if (Constants.COIN_GEM_PRICE > gameManager.gameData.jewel) {
            ScantyPanelAction(Constants.COINS);
        } else {
            //Buy & upgrade
            soundManager.BuySound();
            // Coins are added before gems are taken. The check above ensures jewel is at least
            // COIN_GEM_PRICE at this point.
            gameManager.UpdateItemCoins(Constants.COIN_BOUGHT_BY_10GEMS);
            gameManager.UpdateItemGems(-Constants.COIN_GEM_PRICE);

            //Info text update
            currentCoins.text = gameManager.gameData.coins.ToString();
            currentGems.text = gameManager.gameData.jewel.ToString();
        }
    }

    //Action button
    private void HeartItemButtonAction() {
        // Same pattern as the bomb: a flat price from levels[0] and a dedicated buy handler bound
        // to the shared button.
        selectedItem = Constants.HEART;
        UpdateItemSelected();

        itemTitle.text = "HEART";
        itemDescription.text = "Extra life for\nwhen you really need it";
        itemBuyButton.onClick.RemoveAllListeners();
        itemBuyButton.onClick.AddListener(() => HeartBuyButtonAction());
        if (!itemPrice.enabled) {
            itemPrice.enabled = true;
        }
        if (!itemPriceIcon.enabled) {
            itemPriceIcon.enabled = true;
        }
        DeserializedItemLevels DesItemLevels = gameManager.levelsLoader.deserializedItemLevels;
        itemPriceIcon.sprite = Resources.Load<Sprite>(Constants.IMAGES_FOLDER + "icon_coin");
        itemPrice.text = DesItemLevels.levels[0].heartPrice.ToString();
    }

    private void HeartBuyButtonAction() {
        DeserializedItemLevels DesItemLevels = gameManager.levelsLoader.deserializedItemLevels;
        // Each purchase adds one heart through UpdateItemHeart(1), and the label then shows the
        // count from itemInfo[Constants.HEART].
        int heartPrice = toIntZeroIfNull(DesItemLevels.levels[0].heartPrice);

        //Scanty check
        if (heartPrice > gameManager.gameData.coins) {
            ScantyPanelAction(Constants.HEART);
        } else {
            //Buy & upgrade
            soundManager.BuySound();
            gameManager.UpdateItemHeart(1);
            gameManager.UpdateItemCoins(-heartPrice);
            currentCoins.text = gameManager.gameData.coins.ToString();

            //Info text update
            heartItemInfo.text = gameManager.gameData.itemInfo[Constants.HEART].number.ToString();
        }
    }

    //Action button
    private void MeatItemButtonAction() {
        // Same pattern as the bomb and heart, with the price from levels[0].meatPrice.
        selectedItem = Constants.MEAT;
        UpdateItemSelected();

        itemTitle.text = "MEAT";
        itemDescription.text = "Slow down\nthe zombie rush!!!";
        itemBuyButton.onClick.RemoveAllListeners();
        itemBuyButton.onClick.AddListener(() => MeatBuyButtonAction());
        if (!itemPrice.enabled) {
            itemPrice.enabled = true;
        }
        if (!itemPriceIcon.enabled) {
            itemPriceIcon.enabled = true;
        }
        DeserializedItemLevels DesItemLevels = gameManager.levelsLoader.deserializedItemLevels;
        itemPriceIcon.sprite = Resources.Load<Sprite>(Constants.IMAGES_FOLDER + "icon_coin");
        itemPrice.text = DesItemLevels.levels[0].meatPrice.ToString();
    }

    private void MeatBuyButtonAction() {
        DeserializedItemLevels DesItemLevels = gameManager.levelsLoader.deserializedItemLevels;
        // Adds one meat per purchase when the coins cover the price; otherwise it opens the
        // coin-shortage message.
        int meatPrice = toIntZeroIfNull(DesItemLevels.levels[0].meatPrice);

        //Scanty check
        if (meatPrice > gameManager.gameData.coins) {
            ScantyPanelAction(Constants.MEAT);
        } else {
            //Buy & upgrade
            soundManager.BuySound();
            gameManager.UpdateItemMeat(1);
            gameManager.UpdateItemCoins(-meatPrice);
            currentCoins.text = gameManager.gameData.coins.ToString();

            //Info text update
            meatItemInfo.text = gameManager.gameData.itemInfo[Constants.MEAT].number.ToString();
        }
    }

    /// <summary>
    /// Closes the shop and re-centres the map on the next level.
    /// </summary>
    private void DoneButtonAction() {
        shopModal.SetActive(false);
        ActiveStageCentering();
    }

    /// <summary>
    /// An itemType of COINS means gems ran short for the coin exchange; every other item means
    /// coins ran short. The text points to the matching remedy.
    /// </summary>
    private void ScantyPanelAction(int itemType) {
        soundManager.PopupSound();
        scantyModal.SetActive(true);
        if (itemType == Constants.COINS) {
            scantyTitle.text = "Not Enough Gems!";
            scantyDescription.text = "You don't have enough gems.\nGet some more gems\nin the shop!";
        } else {
            scantyTitle.text = "Not Enough Coins!";
            scantyDescription.text = "You don't have enough coins.\nGet some more coins\nusing your gems!";
        }
        scantyPanelAnim.enabled = true;
        scantyPanelAnim.SetBool("isHidden", false);
    }

    private void ScantyExitButtonAction() {
        StartCoroutine(ScantyExitButtonActionDelay());
    }

    IEnumerator ScantyExitButtonActionDelay() {
        scantyPanelAnim.enabled = true;
        scantyPanelAnim.SetBool("isHidden", true);

        yield return new WaitForSeconds(0.3f);

        scantyModal.SetActive(false);
    }

    /// <summary>
    /// The gem store opens on top of the shop, which stays active underneath. This is why the back
    /// key checks gemModal before shopModal.
    /// </summary>
    private void MoreGemsButtonAction() {
        gemModal.SetActive(true);
        gemPanelAnim.enabled = true;
        gemPanelAnim.SetBool("isHidden", false);
    }

    private void ExitButtonAction() {
        StartCoroutine(ExitButtonActionDelay());
    }

    IEnumerator ExitButtonActionDelay() {
        gemPanelAnim.enabled = true;
        gemPanelAnim.SetBool("isHidden", true);

        yield return new WaitForSeconds(0.3f);

        gemModal.SetActive(false);
    }

    /// <summary>
    /// Adds a fixed gem amount through GameManager and refreshes the gem counter. The four public
    /// variants differ only in the amount: 20, 110, 230 and 600.
    /// </summary>
    public void Gems20Update() {
        gameManager.UpdateItemGems(20);
        currentGems.text = gameManager.gameData.jewel.ToString();
    }
    public void Gems110Update() {
        gameManager.UpdateItemGems(110);
        currentGems.text = gameManager.gameData.jewel.ToString();
    }

    public void Gems230Update() {
        gameManager.UpdateItemGems(230);
        currentGems.text = gameManager.gameData.jewel.ToString();
    }

    public void Gems600Update() {
        gameManager.UpdateItemGems(600);
        currentGems.text = gameManager.gameData.jewel.ToString();
    }

    private void Gems20BuyAction() {
        StartCoroutine(Gems20BuyActionSound());
    }

    /// <summary>
    /// Plays the click, waits 0.2 seconds, then passes the product identifier to InAppCon.purchase.
    /// No gems are added in this method.
    /// </summary>
    IEnumerator Gems20BuyActionSound() {
        soundManager.ButtonSound();
        yield return new WaitForSeconds(0.2f);
        InAppCon.purchase("20_gems");
    }

    private void Gems110BuyAction() {
        StartCoroutine(Gems110BuyActionSound());
    }

    IEnumerator Gems110BuyActionSound() {
        soundManager.ButtonSound();
        yield return new WaitForSeconds(0.2f);
        InAppCon.purchase("110_gems");
    }

    private void Gems230BuyAction() {
        StartCoroutine(Gems230BuyActionSound());
    }
    
    IEnumerator Gems230BuyActionSound() {
        soundManager.ButtonSound();
        yield return new WaitForSeconds(0.2f);
        InAppCon.purchase("230_gems");
    }

    private void Gems600BuyAction() {
        StartCoroutine(Gems600BuyActionSound());
    }

    IEnumerator Gems600BuyActionSound() {
        soundManager.ButtonSound();
        yield return new WaitForSeconds(0.2f);
        InAppCon.purchase("600_gems");
    }

    //Video ads for gems
    private void WatchVideoActionForDailyFreeGems() {
        // ShowAd's return value gates the reward. Only on true is DailyAdsWatchTimeSave called,
        // the button hidden, NUM_DAILY_FREE_GEMS granted and the confirmation popup opened.
        bool isSuccess = UnityAdsHelper.ShowAd("rewardedVideoZone", true);
        if (isSuccess) {
            gameManager.DailyAdsWatchTimeSave();
            dailyFreeGemsAds.gameObject.SetActive(false);
            gameManager.UpdateItemGems(Constants.NUM_DAILY_FREE_GEMS);
            currentGems.text = gameManager.gameData.jewel.ToString();
            FreeGemsPanelAction();
        }
    }

    /// <summary>
    /// Opens the free gems confirmation with the shared popup pattern: activate the modal, play the
    /// sound, then animate it in with isHidden false.
    /// </summary>
    private void FreeGemsPanelAction() {
        freeGemsModal.SetActive(true);
        soundManager.PopupSound();
        freeGemsPanelAnim.enabled = true;
        freeGemsPanelAnim.SetBool("isHidden", false);
    }

    private void FreeGemsExitButtonAction() {
        StartCoroutine(FreeGemsExitButtonActionDelay());
    }

    /// <summary>
    /// Hides the confirmation with the 0.3-second animation delay before the modal is deactivated.
    /// </summary>
    IEnumerator FreeGemsExitButtonActionDelay() {
        freeGemsPanelAnim.enabled = true;
        freeGemsPanelAnim.SetBool("isHidden", true);

        yield return new WaitForSeconds(0.3f);

        freeGemsModal.SetActive(false);
    }

    /// <summary>
    /// A successful ad adds coinsFromGame a second time, then animates the shown total from the
    /// single amount to the doubled one and hides the button.
    /// </summary>
    private void WatchVideoActionForDoubleCoins() {
        bool isSuccess = UnityAdsHelper.ShowAd("rewardedVideoZone", true);
        if (isSuccess) {
            gameManager.UpdateItemCoins(gameManager.coinsFromGame);
            StartCoroutine(DoubleCoinsDigitAnimForAds());
            watchVideoDoubleCoins.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Counts from coinsFromGame to twice that: 350 coins with a step of 20 shows 350, 370 and so
    /// on up to 690, then the exact 700. stageMode picks the label: coinsDigit on a clear,
    /// bonusCoinsDigit on a fail.
    /// </summary>
    IEnumerator DoubleCoinsDigitAnimForAds() {
        //Digit animation
        int incre;
        if (gameManager.coinsFromGame > 1000)
            incre = 100;
        else if (gameManager.coinsFromGame > 100)
            incre = 20;
        else
            incre = 10;
        if (gameManager.stageMode == GameManager.StageMode.clearScore) {
            for (int i = gameManager.coinsFromGame; i <= gameManager.coinsFromGame * 2; i += incre) {
                // 0.001 seconds is less than a frame, so each step takes about one frame.
                yield return new WaitForSeconds(0.001f);
                coinsDigit.text = i.ToString();
                StartCoroutine(CoinsAnimSound());
            }
            //Exact digit
            coinsDigit.text = (gameManager.coinsFromGame * 2).ToString();
            StartCoroutine(CoinsAnimSound());
        }
        if (gameManager.stageMode == GameManager.StageMode.failScore) {
            for (int i = gameManager.coinsFromGame; i <= gameManager.coinsFromGame * 2; i += incre) {
                yield return new WaitForSeconds(0.001f);
                bonusCoinsDigit.text = i.ToString();
                StartCoroutine(CoinsAnimSound());
            }
            //Exact digit
            bonusCoinsDigit.text = (gameManager.coinsFromGame * 2).ToString();
            StartCoroutine(CoinsAnimSound());
        }
    }
    
    /// <summary>
    /// Plays one coin sound and ends on the next frame. Callers start it as its own coroutine, so
    /// they never wait on it.
    /// </summary>
    IEnumerator CoinsAnimSound() {
        soundManager.CoinSound();
        yield return null;
    }

    /// <summary>
    /// Binds one level button. It stops the menu music, plays the click, stores the 1-based level
    /// in playingLevel and then loads the play scene, so playingLevel is set before the scene
    /// change begins.
    /// </summary>
    private void LevelButtonEventSetup(GameObject levelButton, int index) {
        Button levelButtonClick = levelButton.GetComponent<Button>();
        levelButtonClick.onClick.RemoveAllListeners();
        levelButtonClick.onClick.AddListener(() => {
            //BGM stop
            soundManager.BgmStop();
            //Sound effect
            soundManager.ButtonSound();
            //loading
            gameManager.playingLevel = index;
            gameManager.LoadingScene(Constants.PLAY_SCENE);
        });
    }

    private void ShowLeaderBoardAction() {
        StartCoroutine(ShowLeaderBoardActionSound());
    }

    /// <summary>
    /// Each Play Services and social action follows the same steps: play the click, wait 0.2
    /// seconds, then open the external screen.
    /// </summary>
    IEnumerator ShowLeaderBoardActionSound() {
        soundManager.ButtonSound();
        yield return new WaitForSeconds(0.2f);
        playServiceCon.showLeaderBoard();
    }

    private void ShowAchievementsUIAction() {
        StartCoroutine(ShowAchievementsUIActionSound());
    }

    IEnumerator ShowAchievementsUIActionSound() {
        soundManager.ButtonSound();
        yield return new WaitForSeconds(0.2f);
        playServiceCon.showAchievementsUI();
    }

    private void ShareFacebookAction() {
        StartCoroutine(ShareFacebookActionSound());
    }

    IEnumerator ShareFacebookActionSound() {
        soundManager.ButtonSound();
        yield return new WaitForSeconds(0.2f);
        socialCon.ShareFacebook();
    }

    private void ShareTwitterAction() {
        StartCoroutine(ShareTwitterActionSound());
    }

    IEnumerator ShareTwitterActionSound() {
        soundManager.ButtonSound();
        yield return new WaitForSeconds(0.2f);
        socialCon.ShareTwitter();
    }

    /// <summary>
    /// Each button is cleared with RemoveAllListeners before AddListener, so running this again
    /// does not stack duplicate handlers. RemoveAllListeners leaves listeners set in the Inspector
    /// in place.
    /// </summary>
    private void EventSetup() {
        //Start panel event settings
        startButton.onClick.RemoveAllListeners();
        startButton.onClick.AddListener(() => {
            soundManager.ButtonSound();
            MoveToStagePanel();
        });
        creditsButton.onClick.RemoveAllListeners();
        // The credits button pauses the music rather than stopping it, then loads the credits
        // scene through GameManager.
        creditsButton.onClick.AddListener(() => {
            //BGM Pause
            soundManager.BgmPause();
            //Sound effect
            soundManager.ButtonSound();
            soundManager.BgmPause();
            gameManager.LoadingScene(Constants.CREDITS_SCENE);
        });
        leaderBoardButton.onClick.RemoveAllListeners();
        leaderBoardButton.onClick.AddListener(ShowLeaderBoardAction);
        achievementsButton.onClick.RemoveAllListeners();
        achievementsButton.onClick.AddListener(ShowAchievementsUIAction);
        settingsButton.onClick.RemoveAllListeners();
        settingsButton.onClick.AddListener(() => {
            soundManager.PopupSound();
            SettingsModalAction();
        });
        settingsExitButton.onClick.RemoveAllListeners();
        settingsExitButton.onClick.AddListener(() => {
            soundManager.PopupSound();
            SettingsExitButtonAction();
        });
        quitYes.onClick.RemoveAllListeners();
        // Quits immediately with no sound or animation. Application.Quit has no effect in the
        // editor.
        quitYes.onClick.AddListener(() => {
            Application.Quit(); //quit app!!!
        });
        quitCancel.onClick.RemoveAllListeners();
        quitCancel.onClick.AddListener(() => {
            soundManager.PopupSound();
            QuitAppCancelButtonAction();
        });
        freeGemsExitButton.onClick.RemoveAllListeners();
        freeGemsExitButton.onClick.AddListener(() => {
            soundManager.PopupSound();
            FreeGemsExitButtonAction();
        });
        twitterButton.onClick.RemoveAllListeners();
        twitterButton.onClick.AddListener(ShareTwitterAction);
        facebookButton.onClick.RemoveAllListeners();
        facebookButton.onClick.AddListener(ShareFacebookAction);
        dailyFreeGemsAds.onClick.RemoveAllListeners();
        dailyFreeGemsAds.onClick.AddListener(WatchVideoActionForDailyFreeGems);

        musicButton.onClick.RemoveAllListeners();
        // Music_OnOff flips the setting, and the off marker is then set from gameData.bgm as it
        // stands after that call.
        musicButton.onClick.AddListener(() => {
            soundManager.Music_OnOff();
            if (gameManager.gameData.bgm) {
                musicButton.transform.GetChild(0).gameObject.SetActive(false);
            } else {
                musicButton.transform.GetChild(0).gameObject.SetActive(true);
            }
        });
        soundButton.onClick.RemoveAllListeners();
        soundButton.onClick.AddListener(() => {
            soundManager.Sound_OnOff();
            if (gameManager.gameData.sound) {
                soundButton.transform.GetChild(0).gameObject.SetActive(false);
            } else {
                soundButton.transform.GetChild(0).gameObject.SetActive(true);
            }
        });
        cloudUploadButton.onClick.RemoveAllListeners();
        // The cloud buttons bind straight to SavedGameCon methods, with no click sound.
        cloudUploadButton.onClick.AddListener(savedGameCon.CreateNewSnapshot);
        cloudDownloadButton.onClick.RemoveAllListeners();
        cloudDownloadButton.onClick.AddListener(savedGameCon.ShowSavedGamesUI);

        //Stage panel event settings
        homeButton.onClick.RemoveAllListeners();
        homeButton.onClick.AddListener(() => {
            soundManager.ButtonSound();
            MoveToStartPanel();
        });
        shopButton.onClick.RemoveAllListeners();
        shopButton.onClick.AddListener(() => {
            soundManager.ButtonSound();
            ShopButtonAction();
        });
        tipsButton.onClick.RemoveAllListeners();
        tipsButton.onClick.AddListener(() => {
            soundManager.ButtonSound();
            TipsButtonAction();
        });

        //Score panel event settings
        homeButton_score.onClick.RemoveAllListeners();
        // After a fail the fail track is playing, so leaving the score screen switches back to the
        // normal menu track. After a clear the current music keeps running.
        homeButton_score.onClick.AddListener(() => {
            if (gameManager.stageMode == GameManager.StageMode.failScore) {
                soundManager.BgmStop();
                soundManager.bgmSource.clip = soundManager.bgmUI;
                soundManager.BgmPlay();
            }
            soundManager.ButtonSound();
            MoveToStartPanel();
        });
        nextButton_score.onClick.RemoveAllListeners();
        nextButton_score.onClick.AddListener(() => {
            if (gameManager.stageMode == GameManager.StageMode.failScore) {
                soundManager.BgmStop();
                soundManager.bgmSource.clip = soundManager.bgmUI;
                soundManager.BgmPlay();
            }
            soundManager.ButtonSound();
            MoveToStagePanel();
        });
        watchVideoDoubleCoins.onClick.RemoveAllListeners();
        watchVideoDoubleCoins.onClick.AddListener(WatchVideoActionForDoubleCoins);

        //ShopModal panel event settings
        touchItemButton.onClick.RemoveAllListeners();
        touchItemButton.onClick.AddListener(() => {
            soundManager.ItemSound();
            TouchItemButtonAction();
        });
        bombItemButton.onClick.RemoveAllListeners();
        bombItemButton.onClick.AddListener(() => {
            soundManager.ItemSound();
            BombItemButtonAction();
        });
        coinsItemButton.onClick.RemoveAllListeners();
        coinsItemButton.onClick.AddListener(() => {
            soundManager.ItemSound();
            CoinsItemButtonAction();
        });
        heartItemButton.onClick.RemoveAllListeners();
        heartItemButton.onClick.AddListener(() => {
            soundManager.ItemSound();
            HeartItemButtonAction();
        });
        meatItemButton.onClick.RemoveAllListeners();
        meatItemButton.onClick.AddListener(() => {
            soundManager.ItemSound();
            MeatItemButtonAction();
        });
        doneButton.onClick.RemoveAllListeners();
        doneButton.onClick.AddListener(() => {
            soundManager.PopupSound();
            DoneButtonAction();
        });
        moreGemButton.onClick.RemoveAllListeners();
        moreGemButton.onClick.AddListener(() => {
            soundManager.PopupSound();
            MoreGemsButtonAction();
        });

        //GemModal panel event settings
        gem20_BuyButton.onClick.RemoveAllListeners();
        // Each gem pack button starts its own sound-then-purchase coroutine.
        gem20_BuyButton.onClick.AddListener(Gems20BuyAction);
        gem110_BuyButton.onClick.RemoveAllListeners();
        gem110_BuyButton.onClick.AddListener(Gems110BuyAction);
        gem230_BuyButton.onClick.RemoveAllListeners();
        gem230_BuyButton.onClick.AddListener(Gems230BuyAction);
        gem600_BuyButton.onClick.RemoveAllListeners();
        gem600_BuyButton.onClick.AddListener(Gems600BuyAction);
        exitButton.onClick.RemoveAllListeners();
        exitButton.onClick.AddListener(() => {
            soundManager.PopupSound();
            ExitButtonAction();
        });

        //ScantyModal panel event settings
        exitButton_scanty.onClick.RemoveAllListeners();
        exitButton_scanty.onClick.AddListener(() => {
            soundManager.PopupSound();
            ScantyExitButtonAction();
        });

        //TipsModal panel event settings
        leftArrow.onClick.RemoveAllListeners();
        leftArrow.onClick.AddListener(() => {
            soundManager.ItemSound();
            leftArrowAction();
        });
        rightArrow.onClick.RemoveAllListeners();
        rightArrow.onClick.AddListener(() => {
            soundManager.ItemSound();
            rightArrowAction();
        });
        tipsQuitButton.onClick.RemoveAllListeners();
        tipsQuitButton.onClick.AddListener(() => {
            soundManager.PopupSound();
            tipsQuitAction();
        });
    }

    //Check null for variable to avoid exception
    private float toFloatZeroIfNull(String value) {
        // Null becomes 0. Other text goes to float.Parse, which uses the current culture and
        // throws on text it cannot parse.
        if (value == null) {
            return 0;
        }
        return float.Parse(value);
    }

    private float toFloatOneIfNull(String value) {
        // Same as the zero variant, except that null becomes 1.
        if (value == null) {
            return 1;
        }
        return float.Parse(value);
    }

    private int toIntOneIfNull(String value) {
        // Integer form: null becomes 1, and other text goes to int.Parse.
        if (value == null) {
            return 1;
        }
        return int.Parse(value);
    }

    private int toIntZeroIfNull(String value) {
        // Used by every coin-priced purchase: a null price becomes 0, which makes the item free.
        if (value == null) {
            return 0;
        }
        return int.Parse(value);
    }
}
