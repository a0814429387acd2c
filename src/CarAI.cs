/*
 * Drives the player truck each frame. Speed rises, coasts down or brakes according to the
 * acclerator and Break flags set by the button handlers, and the truck moves forward by speed
 * while device tilt shifts it sideways and turns the steering wheel. Distance covered feeds a
 * slider and, compared with MaxDistance, places a finish line and ends the level through
 * Gamemanager. Traffic, coins and bombs spawn in three lanes from target, each gated by a flag
 * that a coroutine clears after a delay. A traffic collision hands game over to Gamemanager, and
 * psusepress, set by Gamemanager's pause, stops forward motion.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CarAI : MonoBehaviour {

    public float Minspeed = 0.5f;
    public float Maxspeed = 10f;
    public float speed = 0.5f;
    private float max_sreering = 80f;
    /// <summary>
    /// True while the brake is released; Break_dwn clears it, which both enlarges the body and
    /// enables the brake deceleration in Update.
    /// </summary>
    private bool break_size = true;
    private float change_speed;
	
	public GameObject car_body;
	public GameObject[] steering;
	public GameObject manCamere;

    [HideInInspector]
    public bool acclerator, Break;
    private float  steering_routation;
    public Text acclaration_12;
    /// <summary>
    /// Three lane anchors indexed 0 to 2 by the spawners; their x picks the lane and their z the
    /// spawn depth, so at least three entries are needed.
    /// </summary>
    public Transform[] target;
    /// <summary>
    /// trafic_instanshhate draws its index from 0 to 4, so this needs at least five prefabs.
    /// </summary>
    public Transform[] trafic;
    public Transform[] coin;
    public Transform Bomb;
    private bool newtrafic;
    /// <summary>
    /// Lane triggers whose collision flag decides whether a traffic car may spawn in that lane.
    /// </summary>
    public target_collision left_1, center_1, right_1;
    private bool left, center, right;

    // Distance Travelled
    private float distanceTravelled;
    private Vector3 lastPosition;
    public float MaxDistance;

    [HideInInspector]
    public bool lastLevel;
    public GameObject brokenGlass;
    public Slider distance_slider;
    private Gamemanager gamemanager;
    [HideInInspector]
    public bool gameover;
    public AudioClip breaksound, clapingSound;
    private AudioSource hit_sound;
    public Transform finishLine;
    /// <summary>
    /// sA is the index into steering of the active truck body, set by Gamemanager from the saved
    /// truck choice.
    /// </summary>
    [HideInInspector]
    public int sA;
    private RectTransform Carbody;
    private float carBodyPosition;
    [HideInInspector]
    public bool psusepress;
    /// <summary>
    /// Traffic spawn delay in seconds, recomputed every frame by traficFrequency from speed and
    /// level.
    /// </summary>
    private float sec;
    private float steeringRoutation;
    private bool finishline;


    private float lastTilt, newTilt, tiltChange;
    private bool coininstance, bombinstance;
    [HideInInspector]
    public bool gamecompleat;
    public GameObject fireEfect;

	void Start () {
      Carbody = car_body.GetComponent<RectTransform>();
      carBodyPosition = car_body.transform.position.x;
      gamemanager = GameObject.Find("Game manager").GetComponent<Gamemanager>();
      distance_slider.maxValue = MaxDistance;
      lastPosition = transform.position;
      left = left_1.collision;
      right = right_1.collision;
      center = center_1.collision;
      hit_sound = GetComponent<AudioSource>();
    }

    void Update () {
        //distance remains and avtive niddle
        distanceTravelled += Vector3.Distance(transform.position, lastPosition);
        lastPosition = transform.position;
        distance_slider.value = distanceTravelled;
        // On the last level the slider stays at its minimum, and the checks below skip completion
        // and the finish line, so that level has no end.
        if(lastLevel){
            distance_slider.value = distance_slider.minValue;
        }
        
        // gameCompleat runs every frame from here on because it slows the truck a little on each
        // call; its own flag limits the sound and the Gamemanager call to one.
        if (distanceTravelled > MaxDistance && !lastLevel && !gameover)
        {
            gameCompleat();
            if (!gameover)
            {
            }
        }
        //call almost finish point
        if (distanceTravelled + 200 > MaxDistance && !lastLevel && !finishline )
        {
            print("at finish point point");
            finishline = true;            
            Instantiate(finishLine, new Vector3(0,0, transform.position.z + 190), Quaternion.identity);
        }

        // Speed climbs 0.3 per second while the pedal is held, so from 0.5 it reaches the default
        // Maxspeed of 10 in about 32 seconds, and the body shrinks towards 0.97 scale.
        if (acclerator && Maxspeed > speed)
        {
            speed = speed + 0.3f * Time.deltaTime;
            
            if (Carbody.transform.localScale.x > 0.97)
            {
                Carbody.transform.localScale = new Vector3(Carbody.transform.localScale.x - 0.005f, Carbody.transform.localScale.y - 0.005f, 1);
            }                
        }

        // Coasting sheds only 0.04 per second, never below Minspeed, and grows the body back
        // towards 1.01; the shrink step below also runs while coasting, so the two steps cancel
        // once scale passes 1.
        if (!acclerator && Minspeed < speed && !Break)
        {
            speed = speed - 0.04f * Time.deltaTime;
            if (Carbody.transform.localScale.x < 1.01f)
            {
                Carbody.transform.localScale = new Vector3(Carbody.transform.localScale.x + 0.005f, Carbody.transform.localScale.y + 0.005f, 1);
            }
                
        }

        if (break_size && !acclerator)
        {           
                if (Carbody.transform.localScale.x > 1f)
                {
                    Carbody.transform.localScale = new Vector3(Carbody.transform.localScale.x - 0.005f, Carbody.transform.localScale.y - 0.005f, 1);
                }
        }

        // Holding the brake grows the body up to 1.09 scale and removes 0.8 speed per second down
        // to Minspeed.
        if (!break_size )
        {
                if (Carbody.transform.localScale.x < 1.09f)
                {
                    Carbody.transform.localScale = new Vector3(Carbody.transform.localScale.x + 0.005f, Carbody.transform.localScale.y + 0.005f, 1);
                }
            if(Break && Minspeed < speed){
                speed = speed - 0.8f* Time.deltaTime;
            }
            
        }

        // The display shows speed times 50, rounded; speed 2 reads 100.
        acclaration_12.text = Mathf.RoundToInt(speed * 50).ToString();

        if (!psusepress && !gameover && speed > 0f) {

            // Sideways drift is half the tilt per frame and is not scaled by deltaTime, while
            // forward motion is speed units per frame.
            transform.Translate(Input.acceleration.x * 0.5f, 0, speed);
            if (steering[sA].transform.rotation.z < 30 && steering[sA].transform.rotation.z > -20)
            {
				steringRoutation();			
			}
		}
			
        	// After a crash the truck rolls on, losing 0.01 speed per frame, and the camera tilts
        	// 5 degrees per frame until its z angle reaches 90.
        	if(gameover){
            speed = speed - 0.01f;
			if(speed > 0){
			transform.Translate(0, 0, speed);
			}
        if (manCamere.transform.eulerAngles.z < 90)
            {
              manCamere.transform.Rotate(0, 0, 5);
             }
			}
            
        // The body sprite leans 8 degrees and shifts 10 units per unit of tilt, measured from the
        // start x captured in Start.
        car_body.transform.localEulerAngles = new Vector3(0, 0, Input.acceleration.x * 8);
        Carbody.position = new Vector3(carBodyPosition + Input.acceleration.x * 10, car_body.transform.position.y, car_body.transform.position.z);


         if (Input.acceleration.x < 0)
        {
        }
        if (Input.acceleration.x > 0)
        {
        }
        if (Input.acceleration.x == 0)
        {
        }
        // Each spawner runs only while its flag is clear, and its own timer coroutine clears the
        // flag, so spawns are spaced by sec, 1.5 s and 15 s.
        if(!newtrafic && !gameover){
        trafic_instanshhate();
        }
        if(!coininstance && !gameover){
            newCoin();
        }
        if(!bombinstance && !gameover){
            newBomb();
        }
        traficFrequency();
    
    }
    public void acclerator_dwn()
    {
        acclerator = true;
    }
    public void acclerator_up()
    {
        acclerator = false;
    }
    /// <summary>
    /// Pressing the brake sets the deceleration state read in Update and starts the brake sound on
    /// the truck's AudioSource; Break_up undoes all three.
    /// </summary>
    public void Break_dwn()
    {
        Break = true;
        break_size = false;
        hit_sound.Play();

    }
    public void Break_up()
    {
        Break = false;
        break_size = true;
        hit_sound.Stop();
    }

    /// <summary>
    /// Picks one of three lanes at random and spawns only if that lane's trigger says it is free.
    /// The timer starts only after a spawn and clears newtrafic; while the lane is blocked the next
    /// frame tries again.
    /// </summary>
    public void trafic_instanshhate()
    {
        // Lane states are read again on each call, since the triggers change as traffic passes.
        left = left_1.collision;
        right = right_1.collision;
        center = center_1.collision;

        // Random.Range with ints excludes the upper bound, so a is 0 to 4 and i is 0 to 2.
        int a = Random.Range(0, 5);
        int i = Random.Range(0, 3);

        if (i == 0 && left)
        {
            // Cars appear at ground height, 20 units beyond the chosen anchor's z.
            Instantiate(trafic[a], new Vector3(target[i].position.x,0, target[i].position.z + 20), Quaternion.identity);    
            newtrafic = true;
        }
        if (i == 1 && center)
        {
            Instantiate(trafic[a], new Vector3(target[i].position.x, 0, target[i].position.z + 20), Quaternion.identity);
            newtrafic = true;            
        }
        if (i == 2 && right)
        {
            Instantiate(trafic[a], new Vector3(target[i].position.x,  0, target[i].position.z + 20), Quaternion.identity);
            newtrafic = true;   
        }

        if (newtrafic)
            StartCoroutine(trafic_time(sec));
    }
    /// <summary>
    /// The delay is the sec value at the moment of spawning; later changes made by traficFrequency
    /// apply to the next gap.
    /// </summary>
    IEnumerator trafic_time(float sec)
    {
        yield return new WaitForSeconds(sec);
        newtrafic = false;
    }

    void OnCollisionEnter(Collision other)
    {
        // A traffic hit ends the game only above speed 0.8 and before completion; speed is then
        // set to 0.5 for the slowing roll in Update.
        if (other.gameObject.tag == "trafic" && !gamecompleat && speed > 0.8f)
        {
            print(speed);
            gameover = true;
            speed = 0.5f;
            gamemanager.gameover();
        }
        if(other.gameObject.tag == "side_block"){

            print("site pa laga ha   aaaaaa");
        }
    }
    void steringRoutation(){

        	// The wheel turns only when tilt changed by more than 0.005 since the last call. It
        	// then rotates to minus tilt times 80 degrees about z, relative to the truck; tilt
        	// 0.25 gives minus 20 degrees.
        	newTilt = Input.acceleration.x;
			tiltChange =  newTilt - lastTilt;
			lastTilt = newTilt;
			if (tiltChange > 0.005f)
			{
				steering[sA].transform.rotation = transform.rotation * Quaternion.Euler(0, 0, -Input.acceleration.x * max_sreering);
			}
			if (tiltChange < -0.005f)
			{
	           steering[sA].transform.rotation = transform.rotation * Quaternion.Euler(0, 0, -Input.acceleration.x * max_sreering);
			}

    }

    /// <summary>
    /// Drops one coin prefab, chosen from all of coin, beside a random lane anchor at height 0.5.
    /// The x offset is 2 for lane 0 and 3 for the others, and further coins are blocked for 1.5
    /// seconds.
    /// </summary>
    public void newCoin()
{
    int a = Random.Range(0, coin.Length);
    int i = Random.Range(0, 3);

        if (i == 0)
        {
            Instantiate(coin[a], new Vector3(target[i].position.x + 2, 0.5f, target[i].position.z), Quaternion.identity);
            coininstance = true;
        }
        if (i == 1)
        {
            Instantiate(coin[a], new Vector3(target[i].position.x + 3, 0.5f, target[i].position.z), Quaternion.identity);
            coininstance = true;
        }
        if (i == 2)
        {
            Instantiate(coin[a], new Vector3(target[i].position.x + 3, 0.5f, target[i].position.z ), Quaternion.identity);
            coininstance = true;
        }
        StartCoroutine(coin_time());

}
IEnumerator coin_time()
{
    yield return new WaitForSeconds(1.5f);
    coininstance = false;

}
/// <summary>
/// Places a bomb 1.5 units left of a random lane anchor and 15 units ahead of it; the next bomb
/// waits 15 seconds.
/// </summary>
public void newBomb()
{
      int a = Random.Range(0, 3);

    if (a == 0)
    {
    Instantiate(Bomb, new Vector3(target[a].position.x + -1.5f, 0.2f, target[a].position.z + 15), Quaternion.identity);
    bombinstance = true;
    }
    if (a == 1)
    {
      Instantiate(Bomb, new Vector3(target[a].position.x + -1.5f, 0.2f, target[a].position.z + 15), Quaternion.identity);
       bombinstance = true;
    }
    if (a == 2)
    {
        Instantiate(Bomb, new Vector3(target[a].position.x + -1.5f, 0.2f, target[a].position.z + 15), Quaternion.identity);
       bombinstance = true;
    }
    StartCoroutine(bomb_time());

}
IEnumerator bomb_time()
{

    yield return new WaitForSeconds(15f);
    bombinstance = false;
}

  /// <summary>
  /// Takes 1 off speed per second on each frame it is called. Below speed 0.1 the fire effect turns
  /// on, and the movement block in Update stops once speed is no longer above 0.
  /// </summary>
  void gameCompleat(){   

	    speed = speed - 1 * Time.deltaTime;
        if (speed < 0.1f)
       {
           fireEfect.SetActive(true);
       }		
		if(!gamecompleat){
        gamecompleat = true;
		hit_sound.PlayOneShot(clapingSound);
		gamemanager.levelCompleat();		
		}
    }
    /// <summary>
    /// Levels below 3 get gaps of 3, 2.5 and 1 seconds for speed under 1, between 1 and 2, and over
    /// 2; later levels get 2, 1.5 and 0.5. A speed of exactly 1 or 2 matches no branch and keeps
    /// the previous gap.
    /// </summary>
    void traficFrequency(){
        if(gamemanager.level_loaded <3){
         print(gamemanager.level_loaded);
        if(speed < 1f){
            sec = 3f;
        }
        if(speed > 1f && speed < 2f){
            sec = 2.5f;
        }
         if(speed > 2f ){
            sec = 1f;
        }
        }
        else{
             print(gamemanager.level_loaded);
                 if(speed < 1f){
            sec = 2f;
        }
        if(speed > 1f && speed < 2f){
            sec = 1.5f;
        }
         if(speed > 2f ){
            sec = 0.5f;
        }
        }
        print("speed" +sec);
    }
}
