/*
 * Runs the flow of a level around the truck. On start it reads the saved level and truck choice,
 * enables the matching level object and truck body, and gives the truck its steering index and
 * MaxDistance. It answers the truck's gameover and levelCompleat calls with sound, panels and a
 * delayed disable of the truck. It also handles pause, resume, restart and next, and forwards
 * accelerator and brake presses to the truck. Restart and next both show a loading bar that makes
 * ad calls at set points and, when full, reloads the current scene, which then starts from the
 * level saved in PlayerPrefs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Gamemanager : MonoBehaviour {

    public GameObject gamPlay_panal, Panal_levelfaild, panal_compleate, panal_pause,loading_img;
    private GameObject player;
    public Text ScoreText;
    public AudioClip BG_music,button_sound,crashSound,breaksound;
    private AudioSource hit_sound; 
    private CarAI truck;
    private AsyncOperation ao;
    public GameObject broken_glass;
    public Slider progbar;
    private bool game_compleat, music = true;
    /// <summary>
    /// level_loaded is the saved level number, read once in Start; CarAI reads it to choose traffic
    /// gaps.
    /// </summary>
    [HideInInspector]
    public int level_loaded;
    public GameObject level_1, level_2, level_3, level_4, level_5, level_6, level_7, level_8, level_9, level_10 ;
    public GameObject[] truckBody;
    public float loadingTime;
    public Slider loadingBar;
    public GameObject loading_bar;
    public Text percent;
    private float time1;
    private bool escape;
    private bool game_over;
    private int level_count;
    /// <summary>
    /// One-shot guards for the loading bar's ad calls, plus the flags that tell the full bar
    /// whether next or restart was chosen.
    /// </summary>
    private bool adnative, adrand,nextadd, restartadd, next_level, restart_levelboo, soundCrash;
    private float pause_speed;
    [HideInInspector]
    public int steringActive;
    private bool acclerator_dwn_press;
    private bool volume_reset;
    private int scorepoint;

    void Start () {
        // The truck must be found before truckActive and open_level, because both write into it.
        truck = GameObject.Find("truck").GetComponent<CarAI>();
        level_loaded = PlayerPrefs.GetInt("level");
        truckActive();
        open_level();
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        loading_img.SetActive(false);
        hit_sound = GetComponent<AudioSource>();
        Time.timeScale = 1;
        AdsManager.Instance.HideAllAdsExclBanner();
    }
	
	// Update is called once per frame
	void Update () {
            // Escape toggles pause, but not while the loading bar is showing or a result panel is
            // open.
            if (Input.GetKeyDown(KeyCode.Escape) && !loadingBar.isActiveAndEnabled && !panal_compleate.activeSelf && !Panal_levelfaild.activeSelf)
            {
                if(!escape){
                pause();
                }
                else{
                    Resume();
                }

            }
       
        // While the accelerator is held, engine pitch rises 0.005 per frame at full volume. Every
        // 3 seconds the volume coroutine resets it to pitch 1 and volume 0.5, and volume_reset
        // keeps only one such coroutine pending.
        if(acclerator_dwn_press && !game_over && !game_compleat){
        hit_sound.pitch += 0.005f;
        hit_sound.volume = 1;
           if(!volume_reset ){
            StartCoroutine(volume());
            volume_reset = true;
           }
        }
        // The bar fills by 1/loadingTime per second, so loadingTime 4 fills it in 4 seconds; the
        // flags below make each ad call only once.
        if (loadingBar.value <= 1 && loading_img.activeSelf)
        {
            loadingBar.value += 1 / loadingTime * Time.deltaTime;
            if (loadingBar.value > 0.05f && !adnative )
            {
                adnative = true;
                Debug.Log("Ad");
                AdsManager.Instance.ShowAdmobNative();
            }
            if (loadingBar.value > 0.4f && !adrand)
            {
                adrand = true;
                // After Next, a draw from 0 to 2 picks one ad call a third of the time and the
                // other two thirds; after Restart a third call is used.
                if (nextadd)
                {
                    nextadd = false;
                    int a = Random.Range(0, 3);
                    if (a == 0)
                    {
                        Debug.Log("Ad restart 1111 ");
                        AdsManager.Instance.ShowAppLovinInterstitial();
                    }
                    else
                    {
                        Debug.Log("Ad restart 22222 ");
                        AdsManager.Instance.ShowUnityAds();
                    }
                }
                if (restartadd)
                {
                    restartadd = false;
                    print("next adds");
                    AdsManager.Instance.ShowHeyzapInterstitial();
                }


            }
            // Restart and next both reload the same scene; next_play has already raised the saved
            // level, so Start opens the following level.
            if (loadingBar.value == 1)
            {
            
                if (restart_levelboo)
                {
                    Application.LoadLevel(Application.loadedLevel);
                }
                if (next_level)
                {
                    Application.LoadLevel(Application.loadedLevel);
                }


            }
        }
    }
   
    public void gameover()
    {
        // A crash after completion is ignored, and soundCrash plays the crash sound only once even
        // if gameover is called again.
        if(!game_compleat){
             if(!soundCrash){
             soundCrash = true;
             hit_sound.PlayOneShot(crashSound);
             }
        broken_glass.SetActive(true);
        game_over = true;
        print("game over");
        gamPlay_panal.SetActive(false);
        StartCoroutine(gameover1());
        }

    }
    /// <summary>
    /// Three seconds after the crash the fail panel appears, the engine is muted and the CarAI
    /// component is disabled, which stops its Update.
    /// </summary>
    IEnumerator gameover1(){
        yield return new WaitForSeconds(3);
        Panal_levelfaild.SetActive(true);
        hit_sound.volume = 0f;
        acclerator_dwn_press = false;
        truck.enabled = false;
    }

    public void levelCompleat()
    {
         gamPlay_panal.SetActive(false);
        game_compleat = true;
        // The unlock count rises only when the finished level is at or above it: with un_lock 3,
        // finishing level 3 stores 4, while finishing level 2 leaves 3.
        int a = PlayerPrefs.GetInt("un_lock");
        if(level_loaded >= a )
        {
            PlayerPrefs.SetInt("un_lock", a+1);
        }
        gamPlay_panal.SetActive(false);
        StartCoroutine(gamfinish());
    }

    IEnumerator gamfinish()
    {
         yield return new WaitForSeconds(4);
         truck.enabled = false;
        panal_compleate.SetActive(true);
        hit_sound.volume = 0f;
    }
	/// <summary>
	/// Time scale is restored first so the one-second wait also runs when this is started from the
	/// paused state.
	/// </summary>
	private IEnumerator play_next(){
        Time.timeScale = 1;
        loading_img.SetActive(true);
        yield return new WaitForSeconds(1f);
        next_play();
    }
    /// <summary>
    /// Raises the saved level by one and sets next_level so the full loading bar reloads the scene.
    /// </summary>
    private void next_play()
    {
        level_count = PlayerPrefs.GetInt("level");
        PlayerPrefs.SetInt("level",level_count + 1 );
        Time.timeScale = 1;
        loading_img.SetActive(true);
          next_level = true;
    }
    public void next_btn()
    {
        nextadd = true;
         hit_sound.PlayOneShot(button_sound);
        StartCoroutine(play_next());
    }
    public void menue()
    {
        Time.timeScale = 1;
        hit_sound.PlayOneShot(button_sound);
        // Loads scene index 1 directly, with no loading bar and no ad.
        Application.LoadLevel(1);

    }
        private IEnumerator play_Restart(){
        Time.timeScale = 1;
        loading_img.SetActive(true);
        yield return new WaitForSeconds(1f);
        restart_level();
    }
    private void restart_level()
    {
        gamPlay_panal.SetActive(true);
        Time.timeScale = 1;
        loading_img.SetActive(true);
         restart_levelboo= true;
    }
    //this metohd is using where play btn clck
    public void Restart()
    {
        Time.timeScale = 1;
        hit_sound.PlayOneShot(button_sound);
        StartCoroutine(play_Restart());
        restartadd = true;
    }
   //this method is using where paushse btn click
    public void pause()
    {
        // The truck's speed is saved and zeroed and time is frozen, which also halts every CarAI
        // step scaled by deltaTime; Resume restores the saved speed.
        pause_speed = truck.speed;
        truck.speed = 0;
        hit_sound.PlayOneShot(button_sound);
        gamPlay_panal.SetActive(false);
        panal_pause.SetActive(true);
        truck.psusepress = true;
        Time.timeScale = 0;
        escape = true;
    }
    public void Resume()
    {
     
        
        hit_sound.PlayOneShot(button_sound);
        gamPlay_panal.SetActive(true);
        panal_pause.SetActive(false);
        Time.timeScale = 1;
        truck.psusepress = false;
        truck.speed = pause_speed;
        escape = false;
    }
    
      /// <summary>
      /// A truckSelected value of 1 to 6 enables body 0 to 5 and sets the matching steering index;
      /// any other value enables no body and leaves sA unchanged.
      /// </summary>
      void truckActive(){
        if (PlayerPrefs.GetInt("truckSelected") == 1)
        {
            truckBody[0].SetActive(true);
            truck.sA = 0;
        }

        if (PlayerPrefs.GetInt("truckSelected") == 2)
        {
            truckBody[1].SetActive(true);
              truck.sA = 1;
        }
        if (PlayerPrefs.GetInt("truckSelected") == 3)
        {
            truckBody[2].SetActive(true);
            truck.sA = 2;
        }
        if (PlayerPrefs.GetInt("truckSelected") == 4)
        {
            truckBody[3].SetActive(true);
              truck.sA = 3;
        }
        if (PlayerPrefs.GetInt("truckSelected") == 5)
        {
            truckBody[4].SetActive(true);
            truck.sA = 4;
        }
        if (PlayerPrefs.GetInt("truckSelected") == 6)
        {
            truckBody[5].SetActive(true);
              truck.sA = 5;
        }
        

    }
    /// <summary>
    /// Levels 1 to 9 each set the distance the truck must cover, from 2000 to 16000. Level 10 sets
    /// lastLevel instead and keeps the inspector MaxDistance, and other values enable no level.
    /// </summary>
    public void open_level()
    {
        if (level_loaded == 1)
        {
            level_1.SetActive(true);
            truck.MaxDistance = 2000f;
        }
        if (level_loaded == 2)
        {
            level_2.SetActive(true);
            truck.MaxDistance = 3000f;
        }
        if (level_loaded == 3)
        {
            level_3.SetActive(true);
            truck.MaxDistance = 5000f;
        }
        if (level_loaded == 4)
        {
            level_4.SetActive(true);
              truck.MaxDistance = 4000f;
        }
        if (level_loaded == 5)
        {
            level_5.SetActive(true);
            truck.MaxDistance = 7000f;

        }
        if (level_loaded == 6)
        {
            level_6.SetActive(true);
            truck.MaxDistance = 9000f;
        }
        if (level_loaded == 7)
        {
            level_7.SetActive(true);
            truck.MaxDistance = 11000f;
        }
        if (level_loaded == 8)
        {
            level_8.SetActive(true);
            truck.MaxDistance = 14000f;
        }
        if (level_loaded == 9)
        {
            level_9.SetActive(true);
            truck.MaxDistance = 16000f;
           
        }
        if (level_loaded == 10)
        {
            level_10.SetActive(true);
            truck.lastLevel = true;
           
        }


    }
    public void acclerator_dwn()
    {
        truck.acclerator = true;
        acclerator_dwn_press = true;
    }
    public void acclerator_up()
    {
         acclerator_dwn_press = false;
        truck.acclerator = false;
        hit_sound.pitch = 1;
        hit_sound.volume = 0.5f;
    }
    /// <summary>
    /// Sets Break directly and also calls the truck's handler, which sets break_size and plays the
    /// brake sound.
    /// </summary>
    public void Break_dwn()
    {
        truck.Break = true;
        truck.Break_dwn();
        
    }
    public void Break_up()
    {

        truck.Break = false;
          truck.Break_up();
    }

    IEnumerator volume()
    {
        yield return new WaitForSeconds(3f);
        hit_sound.pitch = 1;
        hit_sound.volume = 0.5f;
        volume_reset = false;
    }
    /// <summary>
    /// Adds one to this session's displayed score and one to the total score kept across sessions
    /// in PlayerPrefs.
    /// </summary>
    public void scorAdd(){
        scorepoint = scorepoint + 1;
        ScoreText.text = scorepoint.ToString();
        PlayerPrefs.SetInt("totalScore", PlayerPrefs.GetInt("totalScore") + 1);
    }
}
