using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;

//게임 도중 인게임 UI를 담당하는 스크립트입니다.

public class GUIControl_Level : MonoBehaviour
{
	public GameObject inGameUI;
	public GameObject dangerSign;
	private Text scoreText;
	private Text stageText;
	private GameObject heartPanel;
	private Image[] heartImage;
	private Text extraHeart;
	private Scrollbar playTimeBar;
	private GameObject continueModal;
	private GameObject pauseModal;
	private GameObject itemBar;
	private Button bombButton;
	private Button heartButton;
	private Button meatButton;
	private GameObject bombProgressBar;
	private Image bombProgressBarAction;
	private GameObject meatProgressBar;
	private Image meatProgressBarAction;
	private Text numOfBomb;
	private Text numOfHeart;
	private Text numOfMeat;
	private GameObject pausePanel;
	private Button pauseButton;
	private Button resumeButton;
	private Button restartButton;
	private Button menuButton;
	private Button bgmButton;
	private Button fxButton;
	private Animator pauseAnim;
	private bool gameCleared = false;
	private GameManager gameManager;
	private SoundManager soundManager;
	private LevelControl levelControl;
	private ItemControl itemControl;

	void Awake ()
	{
		gameManager = GameManager.Instance;
		soundManager = SoundManager.Instance;
		levelControl = FindObjectOfType(typeof(LevelControl)) as LevelControl;
		itemControl = FindObjectOfType(typeof(ItemControl)) as ItemControl;
		
		//인게임 UI 초기화
		InitMain ();
		
		//인게임 사운드 재생
		soundManager.bgmSource.clip = soundManager.bgmPlay;
		soundManager.BgmPlay ();
		soundManager.zombieVoiceOn = true;
		soundManager.ZombieVoiceSound ();
	}
	
	void Update ()
	{
		
		//플랫폼이 안드로이드일 경우 ESC 버튼을 누르면 pause 상태
		if (Application.platform == RuntimePlatform.Android) {
			if (Input.GetKeyDown (KeyCode.Escape)){
				// Escape toggles: with the pause panel open it goes to the main menu, otherwise it
				// opens the pause panel.
				if(pauseModal.activeSelf){
					soundManager.PopupSound ();
					PauseMenuEvent();
				} else {
					soundManager.PopupSound ();
					PauseEvent();
				}
			}
		}
	}
	
	//앱을 포커스를 잃었을때 Pause 상태로
	void OnApplicationPause (bool paused)
	{
		// Losing focus only pauses; regaining it does not resume, the player must press resume.
		if (paused) {
			PauseEvent ();
		}
	}
	
	//인게임 UI 초기화
	void InitMain ()
	{
		//UI 업데이트
		UIButtonSetup ();
		
		//인게임 UI 초기화
		InitGameUI ();
		
		//초기화
		pauseModal.SetActive (false);
		dangerSign.SetActive (false);
	}
	
	//인게임 UI를 초기화 하는 함수
	void InitGameUI ()
	{
		scoreText.text = gameManager.score.ToString();
		stageText.text = "STAGE " + gameManager.playingLevel.ToString();
		
		//아이템바 초기화
		InitItemBar ();
		
		//하트 초기화
		InitHearts ();
		
		//이벤트 연결
		EventSetup ();
	}
	
	//인게임 UI 버튼들을 초기화 하는 함수
	void UIButtonSetup ()
	{
		//텍스트 UI
		scoreText = inGameUI.transform.GetChild (0).GetChild (0).GetComponent<Text> ();
		stageText = inGameUI.transform.GetChild (6).GetComponent<Text> ();
		
		//pause button
		pauseButton = inGameUI.transform.GetChild (1).GetComponent<Button> ();

		//하트
		heartPanel = inGameUI.transform.GetChild (2).gameObject;
		heartImage = new Image[Constants.NUM_OF_HEART];
		heartImage [0] = heartPanel.transform.GetChild (0).GetComponent<Image> ();
		heartImage [1] = heartPanel.transform.GetChild (1).GetComponent<Image> ();
		heartImage [2] = heartPanel.transform.GetChild (2).GetComponent<Image> ();
		extraHeart = heartPanel.transform.GetChild (3).GetComponent<Text> ();
		
		//아이템바
		itemBar = inGameUI.transform.GetChild (3).gameObject;
		bombButton = itemBar.transform.GetChild (0).GetComponent<Button> ();
		heartButton = itemBar.transform.GetChild (1).GetComponent<Button> ();
		meatButton = itemBar.transform.GetChild (2).GetComponent<Button> ();
		numOfBomb = bombButton.transform.GetChild (0).GetChild (0).GetComponent<Text> ();
		numOfHeart = heartButton.transform.GetChild (0).GetChild (0).GetComponent<Text> ();
		numOfMeat = meatButton.transform.GetChild (0).GetChild (0).GetComponent<Text> ();

		//폭탄 재사용 대기시간
		bombButton.interactable = false;
		heartButton.interactable = false;
		meatButton.interactable = false;
		bombProgressBar = itemBar.transform.GetChild (0).GetChild (1).gameObject;
		bombProgressBarAction = bombProgressBar.transform.GetChild (0).GetComponent<Image>();

		//고기 재사용 대기시간
		meatProgressBar = itemBar.transform.GetChild (2).GetChild (1).gameObject;
		meatProgressBarAction = meatProgressBar.transform.GetChild (0).GetComponent<Image>();
		
		//playTime 스크롤 바
		playTimeBar = inGameUI.transform.GetChild (4).GetComponent<Scrollbar> ();
		
		//일시정지 패널
		pauseModal = inGameUI.transform.GetChild (5).gameObject;
		pausePanel = pauseModal.transform.GetChild (0).gameObject;
		resumeButton = pausePanel.transform.GetChild (0).GetComponent<Button> ();
		restartButton = pausePanel.transform.GetChild (1).GetComponent<Button> ();
		menuButton = pausePanel.transform.GetChild (2).GetComponent<Button> ();
		
		//사운드 온 오프 버튼
		bgmButton = pausePanel.transform.GetChild (3).GetComponent<Button> ();
		fxButton = pausePanel.transform.GetChild (4).GetComponent<Button> ();
		// The child image marks the sound as off, so it is shown only when the setting is false.
		if (gameManager.gameData.bgm) {
			bgmButton.transform.GetChild (0).gameObject.SetActive (false);
		} else {
			bgmButton.transform.GetChild (0).gameObject.SetActive (true);
		}
		if (gameManager.gameData.sound) {
			fxButton.transform.GetChild (0).gameObject.SetActive (false);
		} else {
			fxButton.transform.GetChild (0).gameObject.SetActive (true);
		}

		pauseAnim = pausePanel.GetComponent<Animator>();
	}

	//아이템바를 초기화 하는 함수
	void InitItemBar ()
	{
		// Only the first four itemInfo entries are scanned; the touch type has no button.
		for (int i = 0; i < Constants.NUM_OF_ITEM; i++) {
			switch (gameManager.gameData.itemInfo [i].itemType) {
			case Item.ItemType.touch:
				break;
			case Item.ItemType.bomb:   

				//폭탄 상시 Off
				bombButton.transform.GetChild (0).gameObject.SetActive (false);
				bombButton.interactable = false;

				//폭탄 개수가 1개 이상보유했을 때
				if (gameManager.gameData.itemInfo [i].number > 0) {
					bombButton.interactable = true;
					bombButton.transform.GetChild (0).gameObject.SetActive (true);
					numOfBomb.text = gameManager.gameData.itemInfo [i].number.ToString ();
				}

				//폭탄 재사용 대기시간
				bombProgressBarAction.fillAmount = 0f;
				bombProgressBar.SetActive (false);
				break;
			case Item.ItemType.heart:   
				heartButton.transform.GetChild (0).gameObject.SetActive (false);
				heartButton.interactable = false;
				
				if (gameManager.gameData.itemInfo [i].number > 0) {
					heartButton.interactable = true;
					heartButton.transform.GetChild (0).gameObject.SetActive (true);
					numOfHeart.text = gameManager.gameData.itemInfo [i].number.ToString ();
				}
				break;	
			case Item.ItemType.meat:   
				//고기 상시 Off
				meatButton.transform.GetChild (0).gameObject.SetActive (false);
				meatButton.interactable = false;
				
				//고기 개수가 1개 이상보유했을 때
				if (gameManager.gameData.itemInfo [i].number > 0) {
					//고기 개수 알림표시 On, 고기 버튼 활성화
					meatButton.interactable = true;
					meatButton.transform.GetChild (0).gameObject.SetActive (true);
					numOfMeat.text = gameManager.gameData.itemInfo [i].number.ToString ();
				}
				
				//고기 재사용 대기시간
				meatProgressBarAction.fillAmount = 0f;
				meatProgressBar.SetActive (false);
				break;			
			}
		}
	}
	
	//하트를 초기화 하는 함수
	void InitHearts ()
	{
		//하트가 3개 이하이면 하트 그림으로 초기화
		if (gameManager.numOfHearts <= Constants.NUM_OF_HEART) {
			// Only as many images as hearts are enabled; images above the count are not switched
			// off here.
			for (int i = 0; i < gameManager.numOfHearts; i++) {
				heartImage [i].enabled = true;
			}
			extraHeart.enabled = false;
		} else { //하트가 3개를 넘을 때, 하트 그림과 숫자로 초기화
			for (int i = 0; i < Constants.NUM_OF_HEART; i++) {
				heartImage [i].enabled = true;
			}
			extraHeart.enabled = true;
			// Hearts beyond the three images are shown as a count, e.g. 5 hearts give three images
			// and "+2".
			extraHeart.text = "+" + (gameManager.numOfHearts - Constants.NUM_OF_HEART).ToString ();
		}
	}
	
	//폭탄(성직자) 버튼 눌렀을 때
	void BombItemEvent ()
	{
		bombProgressBar.SetActive (true);
		StartCoroutine (BombWaitTime ());
	}
	
	//폭탄(성직자) 재사용 대기시간
	IEnumerator BombWaitTime ()
	{
		//버튼 비활성화
		bombButton.interactable = false;
		yield return StartCoroutine (itemControl.BombEffectsAction());
		
		//1초 대기후 쿨타임 없애고 버튼 재활성화
		yield return new WaitForSeconds (1f);
		bombProgressBar.SetActive (false);
		bombProgressBarAction.fillAmount = 0f;
		
		//폭탄 개수 체크
		if (gameManager.gameData.itemInfo [Constants.BOMB].number > 0) {
			bombButton.interactable = true;
		}
	}
	
	//하트 버튼 눌렀을 때
	void HeartItemEvent ()
	{
		// Hearts are hidden before ShootHeart changes the count, so the loop clears every image
		// that was on; hiding after the change could leave a stale image lit.
		RemoveUIHeart ();
		itemControl.ShootHeart ();

		UpdateItemHeart();
		UpdateUIHeart ();
	}

	//고기 버튼 눌렀을 때
	void MeatItemEvent ()
	{
		meatProgressBar.SetActive (true);
		StartCoroutine (MeatWaitTime ());
	}
	
	//고기 재사용 대기시간
	IEnumerator MeatWaitTime ()
	{
		//버튼 비활성화
		meatButton.interactable = false;
		yield return StartCoroutine (itemControl.MeatEffectsAction());
		
		//meatPower + 2(여유시간) 대기 후 쿨타임 초기화
		yield return new WaitForSeconds (levelControl.meatPower + 2f);
		meatProgressBar.SetActive (false);
		meatProgressBarAction.fillAmount = 0f;
		
		//고기(두루미) 개수 체크
		if (gameManager.gameData.itemInfo [Constants.MEAT].number > 0) {
			meatButton.interactable = true;
		}
	}
	
	//게임 오버
	public void GameOverEvent ()
	{
		StartCoroutine (GameOverDelayTime ());
	}
	
	//게임 클리어
	public void GameClearEvent ()
	{
		StartCoroutine(GameClearDelayTime());
	}
	
	IEnumerator GameOverDelayTime ()
	{
		yield return new WaitForSeconds (Constants.GAME_DELAYTIME);
		
		//코인 정산
		gameManager.UpdateCoinsFromGame (levelControl.coinsFromKill / 3);
		
		//게임 오버 -> Retry 모드 -> Main Scene
		gameManager.stageMode = GameManager.StageMode.failScore;

		soundManager.zombieVoiceOn = false;
		soundManager.BgmStop ();

		// An ad is shown at most once per flag set; the flag is cleared right after, before the
		// scene loads.
		if (gameManager.readyToAds) {
			UnityAdsHelper.ShowAd ("defaultZone", true);
			gameManager.readyToAds = false;
		}

		// The scene load starts right after ShowAd without waiting for the ad to end.
		gameManager.LoadingScene (Constants.MAIN_SCENE);
	}
	
	IEnumerator GameClearDelayTime ()
	{
		yield return new WaitForSeconds (Constants.GAME_DELAYTIME);
		
		//코인 정산
		gameManager.UpdateCoinsFromGame (levelControl.coinsFromKill);
		
		//게임 클리어 -> Score 모드 -> Main Scene
		gameManager.stageMode = GameManager.StageMode.clearScore;

		soundManager.zombieVoiceOn = false;
		soundManager.BgmStop ();

		if (gameManager.readyToAds) {
			UnityAdsHelper.ShowAd ("defaultZone", true);
			gameManager.readyToAds = false;
		}

		gameManager.LoadingScene (Constants.MAIN_SCENE);
		
	}
	
	//일시정지
	void PauseEvent ()
	{
		StartCoroutine (PauseAfterSomeTime ());
	}
	
	//일시정지 함수
	IEnumerator PauseAfterSomeTime ()
	{
		pauseModal.SetActive (true);
		
		//애니메이션
		pauseAnim.enabled = true;
		pauseAnim.SetBool ("isHidden", false);
		// This wait happens before Pause, and later waits come after Resume, so they track game
		// time that is still running.
		yield return new WaitForSeconds (.3f);
		// The game is paused only after the 0.3 second open animation, so the panel can slide in
		// before time stops, and not if the panel was closed meanwhile.
		if (!pauseAnim.GetBool ("isHidden")) {
			gameManager.Pause ();
		}
	}
	
	//일시정지 종료
	void PauseResumeEvent ()
	{
		StartCoroutine (PauseResumeAfterSomeTime ());
	}
	
	//일시정지 종료 함수
	IEnumerator PauseResumeAfterSomeTime ()
	{
		//일시정지 종료
		gameManager.Resume ();
		
		//애니메이션
		pauseAnim.SetBool ("isHidden", true);
		yield return new WaitForSeconds (.3f);
		pauseModal.SetActive (false);
	}
	
	//다시시작
	void PauseRestartEvent ()
	{
		StartCoroutine (PauseRestartAfterSomeTime ());
	}
	
	IEnumerator PauseRestartAfterSomeTime ()
	{
		//일시정지 종료
		gameManager.Resume ();
		
		//일시정지 Modal를 숨기기 전에 사전 동작
		pauseAnim.SetBool ("isHidden", true);
		yield return new WaitForSeconds (.3f);
		pauseModal.SetActive (false);

		// The zombie voice is stopped before restarting, but the background music keeps playing.
		soundManager.zombieVoiceOn = false;
		
		//현 스테이지 다시시작
		gameManager.Restart ();
	}

	//메인 메뉴로
	void PauseMenuEvent ()
	{
		StartCoroutine (PauseMenuAfterSomeTime ());
	}
	
	IEnumerator PauseMenuAfterSomeTime ()
	{
		//일시정지 종료
		gameManager.Resume ();
		
		//일시정지 Modal를 숨기기 전에 사전 동작
		pauseAnim.SetBool ("isHidden", true);
		yield return new WaitForSeconds (.3f);
		pauseModal.SetActive (false);

		// Leaving from pause sets stage mode and settles no coins.
		gameManager.stageMode = GameManager.StageMode.stage;

		soundManager.zombieVoiceOn = false;
		soundManager.BgmStop();

		gameManager.LoadingScene (Constants.MAIN_SCENE);
	}

	//각 버튼들의 이벤트 연결
	void EventSetup ()
	{
		//일시정지 버튼
		pauseButton.onClick.RemoveAllListeners ();
		pauseButton.onClick.AddListener (() => {
			soundManager.PopupSound ();PauseEvent();
		});
		
		//일시정지 - 이어하기
		resumeButton.onClick.RemoveAllListeners ();
		resumeButton.onClick.AddListener (() => {
			soundManager.PopupSound ();PauseResumeEvent();
		});
		
		//일시정지 - 다시시작
		restartButton.onClick.RemoveAllListeners ();
		restartButton.onClick.AddListener (() => {
			soundManager.PopupSound ();PauseRestartEvent();
		});
		
		//일시정지 - 메인 메뉴
		menuButton.onClick.RemoveAllListeners ();
		menuButton.onClick.AddListener (() => {
			soundManager.PopupSound ();PauseMenuEvent();
		});
		
		//일시정지 - 배경음 끄기/켜기 버튼 이벤트
		bgmButton.onClick.RemoveAllListeners ();
		bgmButton.onClick.AddListener (() => {
			soundManager.ButtonSound ();
			soundManager.Music_OnOff ();
			// The icon follows gameData.bgm after Music_OnOff, which is read here as the updated
			// value.
			if (gameManager.gameData.bgm) {
				bgmButton.transform.GetChild (0).gameObject.SetActive (false);
			} else {
				bgmButton.transform.GetChild (0).gameObject.SetActive (true);
			}
		});
		
		//일시정지 - 효과음 끄기/켜기 버튼 이벤트
		fxButton.onClick.RemoveAllListeners ();
		fxButton.onClick.AddListener (() => {
			soundManager.ButtonSound ();
			soundManager.Sound_OnOff ();
			if (gameManager.gameData.sound) {
				fxButton.transform.GetChild (0).gameObject.SetActive (false);
			} else {
				fxButton.transform.GetChild (0).gameObject.SetActive (true);
			}
		});
		
		//아이템바 - 보유한 폭탄아이템
		bombButton.onClick.RemoveAllListeners ();
		bombButton.onClick.AddListener (BombItemEvent);
		
		//아이템바 - 보유한 하트아이템
		heartButton.onClick.RemoveAllListeners ();
		heartButton.onClick.AddListener (HeartItemEvent);

		//아이템바 - 보유한 고기아이템
		meatButton.onClick.RemoveAllListeners ();
		meatButton.onClick.AddListener (MeatItemEvent);
	}
	
	//스코어 UI 갱신
	public void UpdateScore ()
	{
		scoreText.text = gameManager.score.ToString ();
	}
	
	//보유한 성직자 갱신
	public void UpdateItemBomb ()
	{
		numOfBomb.text = gameManager.gameData.itemInfo [Constants.BOMB].number.ToString ();
		// A count below one disables the button and hides its count badge.
		if (gameManager.gameData.itemInfo[Constants.BOMB].number < 1) {
			bombButton.interactable = false;
			bombButton.transform.GetChild (0).gameObject.SetActive (false);
		}
	}
	
	//보유한 하트 갱신
	public void UpdateItemHeart ()
	{
		numOfHeart.text = gameManager.gameData.itemInfo [Constants.HEART].number.ToString ();
		if (gameManager.gameData.itemInfo [Constants.HEART].number < 1) {
			heartButton.interactable = false;
			heartButton.transform.GetChild (0).gameObject.SetActive (false);
		}
	}
	
	//보유한 고기 갱신
	public void UpdateItemMeat ()
	{
		numOfMeat.text = gameManager.gameData.itemInfo [Constants.MEAT].number.ToString ();
		if (gameManager.gameData.itemInfo [Constants.MEAT].number < 1) {
			meatButton.interactable = false;
			meatButton.transform.GetChild (0).gameObject.SetActive (false);
		}
	}
	
	//모든 하트 삭제
	public void RemoveUIHeart ()
	{
		if (gameManager.numOfHearts <= Constants.NUM_OF_HEART) {
			for (int i = 0; i < gameManager.numOfHearts; i++) {
				heartImage [i].enabled = false;
			}
		} else {
			for (int i = 0; i < Constants.NUM_OF_HEART; i++) {
				heartImage [i].enabled = false;
			}
		}
		
		// The extra count is hidden whatever the heart count, so UpdateUIHeart must redraw it.
		if (extraHeart.enabled) {
			extraHeart.enabled = false;
		}
	}
	
	//UI 하트 갱신
	public void UpdateUIHeart ()
	{
		if (gameManager.numOfHearts <= Constants.NUM_OF_HEART) {
			for (int i = 0; i < gameManager.numOfHearts; i++) {
				heartImage [i].enabled = true;
			}
			extraHeart.enabled = false;
		} else {	
			for (int i = 0; i < Constants.NUM_OF_HEART; i++) {
				heartImage [i].enabled = true;
			}
			extraHeart.enabled = true;
			extraHeart.text = "+" + (gameManager.numOfHearts - Constants.NUM_OF_HEART).ToString ();
			
		}
	}
	
	//플레이 타임 UI 갱신/이동
	public void PlayTimeBarMove ()
	{
		// Each call advances the bar by one playTime-th of its range, so with playTime 60 the bar
		// reaches 1 after 60 calls; playTime must not be zero.
		playTimeBar.value += 1.0f / levelControl.playTime;	
	}
}
