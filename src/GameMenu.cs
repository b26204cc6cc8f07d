/*
 * Runs one level of play: at start it reads the stored level, bike, difficulty and input mode,
 * activates that level, spawns the chosen bike prefab at the level's start point and shows the
 * matching control panel. Update polls static flags written by other scripts (BodyTrigger.finish,
 * Motorcycle_Controller.crash, Teleport.isTeleport) to start a delayed finish screen, start a
 * delayed respawn at the last checkpoint, or move the bike to the teleport exit. TurnOnPanel
 * switches the UI by a numeric code, and its finish case computes the stars and the total held in
 * sumscoretemp. That total is added to the stored money only when the player restarts, returns to
 * the menu or goes to the next level, and NextLevel sets up the following level by calling Start
 * again in the same scene.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class GameMenu : MonoBehaviour
{
    public GameObject FireFinish;
    /// <summary>
    /// Indexed by currentlevel, in step with levelsInstatiate, startPositions and leveltimes;
    /// ResetMotor swaps the entry for a fresh copy of the matching levelsInstatiate template.
    /// </summary>
    public GameObject[] levels = null;
    public GameObject[] levelsInstatiate = null;
    public GameObject[]  startPositions = null;
    /// <summary>
    /// Only indexes 0 to 2 are used; the finish case colours them yellow or white to show the time
    /// stars.
    /// </summary>
    public Image[] starsFinish = null;
    public GameObject[] Players;
    /// <summary>
    /// The bike instance in play. It is replaced on respawn and teleport, and motorControlScript
    /// must be re-read each time or the Button forwarders would drive a destroyed object.
    /// </summary>
    private GameObject Target;
    private int currentlevel;
    private int currentmotor;
    private int difficulty;
    
    public Transform GameBasicSimple;
    public Transform GameMenuSimple;
    public Transform GameMenuAccel;
    public Transform PauseMenu;
    public Transform FinishMenu;
    public Transform Loading;
    public Transform Congratulation;

    public Text scoreText;
    public Text levelText;
    public Text timeText;
    public Text FinishscoreText;
    public Text FinishlevelText;
    public Text FinishtimeText;
    public Text FinishsumScoreText;
	public Text FinishstarsDetailsText;
    public Button doubleAdsButton;

    /// <summary>
    /// Base times in seconds, one per level index 0 to 11, which are the levels NextLevel allows;
    /// adding 20 gives the three-star limit and adding 40 the two-star limit.
    /// </summary>
    private int[] leveltimes = new int[]{47,58, 101, 64,120,38,95,70,80,100,55,213};

    /// <summary>
    /// Grows only while isPlaying is true; it is zeroed by Start and by a respawn that returns to
    /// the start point.
    /// </summary>
    private float elapsedTime = 0;
    private int input;
    /// <summary>
    /// Finish total waiting to be paid into "MyMoney"; NextLevel clears it after paying, so it is
    /// not paid twice.
    /// </summary>
    private int sumscoretemp;
    public bool isPlaying = false;
    /// <summary>
    /// BodyTrigger.finish stays true after the finish, so this flag keeps Update from spawning
    /// effects and starting the finish wait every frame.
    /// </summary>
    private bool isOnceFinish = false;
    private Motorcycle_Controller motorControlScript;

    void Start()
    {
        AdmobAd.Instance ().ShowInterstitialAd ();
        SetMusicOnOff();
        SetAudioOnOff();

        isPlaying = true;
        Congratulation.gameObject.SetActive(false);
        Motorcycle_Controller.isControllable = true;
        currentlevel = PlayerPrefs.GetInt("CurrentLevel", 0);
        currentmotor = PlayerPrefs.GetInt("CurrentMotor", 0);
        difficulty = PlayerPrefs.GetInt("Difficulty", 0);
        input = PlayerPrefs.GetInt("InputControl", 0);


        // Any stored value other than 0 or 1 is labelled "Hard", although SetDifficulty only acts
        // on 0, 1 and 2.
        string difficultyName = string.Empty;
        if(difficulty == 0)
            difficultyName = "Easy";
        else if(difficulty == 1)
            difficultyName = "Medium";
        else
            difficultyName = "Hard";
        levelText.text = "Level " + (currentlevel+1).ToString() + "\n" + difficultyName;

        Target = Instantiate(Players[currentmotor], startPositions[currentlevel].transform.position, Quaternion.identity) as GameObject;
        motorControlScript = Target.GetComponent<Motorcycle_Controller>();

        // Stored input 0 shows the GameMenuSimple controls and any other value shows
        // GameMenuAccel.
        if (input == 0)
            TurnOnPanel(1);
        else 
            TurnOnPanel(2);

        TurnOnCurrentLevel(currentlevel);

        Target.transform.position = startPositions [currentlevel].transform.position;

        // FindGameObjectsWithTag returns only active objects, so this runs after
        // TurnOnCurrentLevel so that only the current level's checkpoints are found and hidden.
        SetDifficulty(difficulty);

        // These statics keep their values across scene loads and across NextLevel's repeat call of
        // Start, so they are reset here before play begins.
        isOnceFinish = false;
        BodyTrigger.finish = false;
        Motorcycle_Controller.crash = Motorcycle_Controller.crashed = false;
        elapsedTime = 0;
        Motorcycle_Controller.score = 0;
        // ResetMotor compares this against the start position to tell whether any checkpoint was
        // reached.
        Checkpoint.lastPoint = startPositions [currentlevel].transform;

        DestroyFires();
    }

    public void DestroyFires()
    {
        GameObject[] go = GameObject.FindGameObjectsWithTag("FireMobile");
        if (go != null){
            for (int i = 0; i < go.Length; i++){
                Destroy(go[i]);
            }
        }
    }

	/// <summary>
	/// WaitForSeconds counts scaled time, so the wait runs while play continues; the finish panel
	/// is then shown and time and sound are stopped.
	/// </summary>
	IEnumerator FireWaitTime(int time){
		yield return new WaitForSeconds(time);
		TurnOnPanel (4);
        AudioListener.volume = 0;
        Time.timeScale = 0;
	}

	/// <summary>
	/// Update starts this each frame that crash is set and crashed is not, so
	/// Motorcycle_Controller.crashed decides how many respawn waits begin.
	/// </summary>
	IEnumerator CrashWaitTime(int time){
		yield return new WaitForSeconds(time);
		ResetMotor ();
	}

    /// <summary>
    /// Difficulty 0 hides the "CheckpointNormal" objects, 1 hides the "CheckpointHard" ones, 2
    /// hides both, and any other value leaves all of them visible.
    /// </summary>
    void SetDifficulty(int difficultyLevel)
    {
        GameObject[] checkPointHardSpeeds = GameObject.FindGameObjectsWithTag("CheckpointHard");
        GameObject[] checkPointNormalSpeeds = GameObject.FindGameObjectsWithTag("CheckpointNormal");
        switch(difficultyLevel)
        {
            case 0:
            {
				for (int i = 0; i < checkPointNormalSpeeds.Length; i++)
				{
					checkPointNormalSpeeds[i].SetActive(false);
				}
                break;
            }
            case 1:
            {
                 for (int i = 0; i < checkPointHardSpeeds.Length; i++)
				{
					checkPointHardSpeeds[i].SetActive(false);
				}
                break;
            }
            case 2:
            {
                for (int i = 0; i < checkPointNormalSpeeds.Length; i++)
				{
					checkPointNormalSpeeds[i].SetActive(false);
				}

                for (int i = 0; i < checkPointHardSpeeds.Length; i++)
				{
					checkPointHardSpeeds[i].SetActive(false);
				}
                break;
            }
            default:
                break;
        }
    }

	void Update () {
	    if(BodyTrigger.finish && !isOnceFinish)
		{
            isPlaying = false;
            isOnceFinish = true;
            GameObject[] go = GameObject.FindGameObjectsWithTag("Fire");
            
			for (int i = 0; i < go.Length; i++)
			{
				// Each finish effect is placed one unit above its "Fire" object.
				Vector3 pos = new Vector3(go[i].transform.position.x, go[i].transform.position.y+1, go[i].transform.position.z);
				Instantiate(FireFinish, pos, Quaternion.identity);
			}
			StartCoroutine(FireWaitTime(3));
		}
		
		if(Motorcycle_Controller.crash && !Motorcycle_Controller.crashed)
			StartCoroutine(CrashWaitTime(3));


		// Moves the bike by spawning a new one 3 units below the "TeleportOut" object at z 0, then
		// clears the flag so this happens once per teleport.
		if(Teleport.isTeleport)
		{
			GameObject teleport = GameObject.FindGameObjectWithTag("TeleportOut");
			Vector3 newpos = new Vector3(teleport.transform.position.x, teleport.transform.position.y - 3, 0);
			Destroy(Target);
			Target = Instantiate(Players[currentmotor], newpos, Quaternion.identity) as GameObject;
            motorControlScript = Target.GetComponent<Motorcycle_Controller>();
			Teleport.isTeleport = false;
		}
    }

    void FixedUpdate()
    {
        // Inside FixedUpdate Time.deltaTime gives the fixed step, and FixedUpdate does not run
        // while timeScale is 0, so pausing and the finish screen stop the clock.
        if (isPlaying)
            elapsedTime += Time.deltaTime;
        timeText.text = TimeFormatScript(elapsedTime);

        scoreText.text = Motorcycle_Controller.score.ToString("F0");
    }

    /// <summary>
    /// Shows minutes, seconds and hundredths, with hours dropped. For example 75.456 s gives 1 min,
    /// 15 s and 456 ms, shown as "01:15:45".
    /// </summary>
    string TimeFormatScript(float seconds)
	{
		System.TimeSpan t = System.TimeSpan.FromSeconds( seconds );
		return string.Format("{0:D2}:{1:D2}:{2:D2}", t.Minutes, t.Seconds, t.Milliseconds/10);
	}


    /// <summary>
    /// Deactivates every level and then activates only the requested one; an index outside levels
    /// throws.
    /// </summary>
    void TurnOnCurrentLevel(int level)
    {
         for (int i = 0; i < levels.Length; i++)
         {
             levels[i].SetActive(false);
         }
         levels[level].SetActive(true);
    }

    /// <summary>
    /// Codes: 1 simple controls, 2 accelerometer controls, 3 pause, 4 finish with scoring, 5
    /// loading; other values do nothing. The Congratulation panel is handled by its own callers.
    /// </summary>
    void TurnOnPanel(int panel)
    {
        switch (panel)
        {
            case 1:
            {
                GameBasicSimple.gameObject.SetActive(true);
                GameMenuSimple.gameObject.SetActive(true);
                GameMenuAccel.gameObject.SetActive(false);
                PauseMenu.gameObject.SetActive(false);
                FinishMenu.gameObject.SetActive(false);
                Loading.gameObject.SetActive(false);
            }
            break;
            case 2:
            {
                GameBasicSimple.gameObject.SetActive(true);
                GameMenuSimple.gameObject.SetActive(false);
                GameMenuAccel.gameObject.SetActive(true);
                PauseMenu.gameObject.SetActive(false);
                FinishMenu.gameObject.SetActive(false);
                Loading.gameObject.SetActive(false);
            }
            break;
            case 3:
            {
                GameBasicSimple.gameObject.SetActive(false);
                GameMenuSimple.gameObject.SetActive(false);
                GameMenuAccel.gameObject.SetActive(false);
                PauseMenu.gameObject.SetActive(true);
                FinishMenu.gameObject.SetActive(false); 
                Loading.gameObject.SetActive(false);
            }
            break;
            case 4:
            {
				CheckVideoAdsAvailable();

                // Finishing the last unlocked level raises the stored unlock count by one; finishing
                // a level that was already finished before leaves it.
                int unlocklevel = PlayerPrefs.GetInt("Unlocklevel", 1);

                if (unlocklevel <= currentlevel + 1)
                    unlocklevel++;
                PlayerPrefs.SetInt("Unlocklevel", unlocklevel);

                int timeStars = 1;
                
                // These values are multiplied by 500, so the difficulty bonus is 500 for easy,
                // 2000 for medium and 4500 for hard.
                int difficultyStars = 1;
                switch(difficulty){
                case 2:
                    difficultyStars = 9;
                    break;
                case 1:
                    difficultyStars = 4;
                    break;
                default:
                    difficultyStars = 1;
                    break;
                }

                // For level index 0 (base 47) a time under 67 s earns three stars, a time between
                // 67 and 87 s earns two, and a longer time earns one.
                if (leveltimes[currentlevel] + 20 > elapsedTime)
                {
                    starsFinish[0].color = Color.yellow;
                    starsFinish[1].color = Color.yellow;
                    starsFinish[2].color = Color.yellow;
                    timeStars = 3;
                }
               else if(leveltimes[currentlevel] + 40 > elapsedTime && leveltimes[currentlevel] +20 < elapsedTime ){
                    starsFinish[0].color = Color.yellow;
                    starsFinish[1].color = Color.yellow;
                    starsFinish[2].color = Color.white;
                    timeStars = 2;
                }
                else{
                    starsFinish[0].color = Color.yellow;
                    starsFinish[1].color = Color.white;
                    starsFinish[2].color = Color.white;
                    timeStars = 1;
                }
                
                FinishtimeText.text = TimeFormatScript(elapsedTime);
                FinishscoreText.text = Motorcycle_Controller.score.ToString("F0");
                FinishlevelText.text = "Level " + (currentlevel+1).ToString();
 
                // For example a score of 350 with two time stars on medium gives 350 + 1000 + 2000
                // = 3350.
                sumscoretemp = Motorcycle_Controller.score + timeStars*500 + difficultyStars*500;
                FinishsumScoreText.text = sumscoretemp.ToString();
				FinishstarsDetailsText.text = "Get 2 Stars: Be faster than " + (leveltimes[currentlevel]+40).ToString() + " sec" +
					"\nGet 3 Stars: Be faster than " + (leveltimes[currentlevel]+20).ToString() + " sec";

                GameBasicSimple.gameObject.SetActive(false);  
                GameMenuSimple.gameObject.SetActive(false);
                GameMenuAccel.gameObject.SetActive(false);
                PauseMenu.gameObject.SetActive(false);
                FinishMenu.gameObject.SetActive(true); 
                Loading.gameObject.SetActive(false);
            }
            break;
            case 5:
            {
                GameBasicSimple.gameObject.SetActive(false);  
                GameMenuSimple.gameObject.SetActive(false);
                GameMenuAccel.gameObject.SetActive(false);
                PauseMenu.gameObject.SetActive(false);
                FinishMenu.gameObject.SetActive(false); 
                Loading.gameObject.SetActive(true);
            }
            break;
            default:
                break;
        }   
    }

    /// <summary>
    /// Pausing sets the listener volume to 0 and timeScale to 0, which also stops the FixedUpdate
    /// timer.
    /// </summary>
    public void TurnOnPauseMenu()
    {
        AudioListener.volume = 0;
        TurnOnPanel(3);
        Time.timeScale = 0;
    }

    /// <summary>
    /// Volume and music are restored from the stored settings rather than from their state before
    /// the pause.
    /// </summary>
    public void ResumePauseMenu()
    {
        SetAudioOnOff();
        SetMusicOnOff();
        Time.timeScale = 1;
        if (input == 0)
            TurnOnPanel(1);
        else 
            TurnOnPanel(2);
    }

    /// <summary>
    /// timeScale stays the same across scene loads, so it is set back to 1 before scene 1 is
    /// loaded.
    /// </summary>
    public void ButtonRestart()
    {
        addMoney(sumscoretemp);
        TurnOnPanel(5);
        Time.timeScale = 1;
        TurnOnPanel(5);
        Application.LoadLevel(1);
    }
	
	public void CheckVideoAdsAvailable()
	{
		if (Advertisement.IsReady())
			doubleAdsButton.gameObject.SetActive(true);
		else 
			doubleAdsButton.gameObject.SetActive(false);
	}

    /// <summary>
    /// Only a Finished result doubles the pending total and hides the button, so the total is
    /// doubled at most once; the doubled amount is paid when the player leaves the finish screen.
    /// </summary>
    public void ShowRewardedAds()
    {
		if (Advertisement.IsReady()) {
			Advertisement.Show ("rewardedVideoZone", new ShowOptions {
				resultCallback = result => {
					if(result == ShowResult.Finished){
						sumscoretemp = sumscoretemp * 2;
						FinishsumScoreText.text = sumscoretemp.ToString();
                        doubleAdsButton.gameObject.SetActive(false);
					}
				}
			});
		} else 
			doubleAdsButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Pays the pending total, restores time and sound, then loads scene 0.
    /// </summary>
    public void ButtonMenu()
    {
        addMoney(sumscoretemp);
        TurnOnPanel(5);
        Time.timeScale = 1;
        SetAudioOnOff();
        TurnOnPanel(5);
        AdmobAd.Instance ().ShowInterstitialAd ();
        Application.LoadLevel(0);
    }

    /// <summary>
    /// Reached from the Congratulation panel after the last level; NextLevel has already paid and
    /// cleared the total, so nothing is added here.
    /// </summary>
    public void TapToContinue()
    {
        Congratulation.gameObject.SetActive(false);
        TurnOnPanel(5);
        Time.timeScale = 1;
        SetAudioOnOff();
        AdmobAd.Instance().ShowInterstitialAd();
        Application.LoadLevel(0);
    }

    /// <summary>
    /// Adds the amount to the stored "MyMoney" value, which starts at 0 when the key is absent.
    /// </summary>
    void addMoney(int money)
    {
        int currentvalue = PlayerPrefs.GetInt("MyMoney", 0);
        int newvalue = currentvalue + money;
        PlayerPrefs.SetInt("MyMoney", newvalue);
    }

    public void NextLevel()
    {
        addMoney(sumscoretemp);
        sumscoretemp = 0;

        currentlevel++;
        // Indexes above 11 go past leveltimes, so the Congratulation panel is shown instead and
        // CurrentLevel is not saved.
        if (currentlevel > 11)
        {
            FinishMenu.gameObject.SetActive(false);
            Congratulation.gameObject.SetActive(true);
        }
        else
        {
            Destroy(Target);

            Time.timeScale = 1;
            SetAudioOnOff();
            SetMusicOnOff();

            PlayerPrefs.SetInt("CurrentLevel", currentlevel);
            // Start is called again to set up the next level in this scene without reloading it.
            // sumscoretemp was paid and cleared above, so a Restart or Menu there does not pay it again.
            Start();
        }
    }

    /// <summary>
    /// Forwards to the bike now in play through motorControlScript, which each respawn refreshes.
    /// </summary>
    public void ButtonThrottle(bool throttleTemp)
    {
        motorControlScript.ButtonThrottle(throttleTemp);
    }

    public void ButtonBrake(bool brakeTemp)
    {
        motorControlScript.ButtonBrake(brakeTemp);
    }

    public void ButtonLeft(bool leftTemp)
    {
        motorControlScript.ButtonLeft(leftTemp);
    }

    public void ButtonRight(bool rightTemp)
    {
        motorControlScript.ButtonRight(rightTemp);
    }

    /// <summary>
    /// With no checkpoint reached the clock restarts; otherwise 100 points are taken and the clock
    /// keeps running, so the score can go below zero.
    /// </summary>
    public void ResetMotor()
    {
        if (startPositions[currentlevel].transform.position == Checkpoint.lastPoint.position)
        {
            elapsedTime = 0;
        }
        else
        {
            Motorcycle_Controller.score -= 100;
        }

        Destroy(levels[currentlevel]);
        // A new copy from the template replaces the played level, and SetDifficulty is applied
        // again because the new copy starts with all its checkpoints active.
        levels[currentlevel] = Instantiate(levelsInstatiate[currentlevel], levelsInstatiate[currentlevel].transform.position, Quaternion.identity) as GameObject;
        SetDifficulty(difficulty);

        Motorcycle_Controller.crashed = false;
        Motorcycle_Controller.crash = false;

        Destroy(Target);
        // The bike is placed at the checkpoint's x and y with z set to 0.
        Vector3 checkpointPos = new Vector3(Checkpoint.lastPoint.position.x, Checkpoint.lastPoint.position.y, 0);
        Target = Instantiate(Players[currentmotor], checkpointPos, Quaternion.identity) as GameObject;
        motorControlScript = Target.GetComponent<Motorcycle_Controller>();
    }

    /// <summary>
    /// Stored 0 means sound on (volume 1); any other value sets volume 0.
    /// </summary>
    public void SetAudioOnOff()
    {
        int audioActive = PlayerPrefs.GetInt("AudioActive",0);
        if(audioActive == 0)
            AudioListener.volume = 1;
        else
            AudioListener.volume = 0;
    }

    /// <summary>
    /// Stored 0 unmutes the main camera's AudioSource; any other value mutes it.
    /// </summary>
    public void SetMusicOnOff()
    {
        int musicActive = PlayerPrefs.GetInt("MusicActive",0);
        if(musicActive == 0)
            Camera.main.GetComponent<AudioSource>().mute = false;
        else
            Camera.main.GetComponent<AudioSource>().mute = true;
    }
}
