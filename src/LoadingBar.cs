/*
 * Fills a splash progress bar over loadingTime seconds and shows the fraction as a percentage. It
 * makes one ad call once past 70 percent and loads scene index 1 when the bar reaches 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingBar : MonoBehaviour {
    //Bar
    public float loadingTime;
    public Slider loadingBar;
    public Text percent;
    private float time;
    public GameObject img, img_2;
    private bool ads1, ads2;

    // Use this for initialization
    void Start()
    {
        loadingBar.value = 0;
        time = loadingTime;
    }
    // Update is called once per frame
    void Update()
    {

        if (loadingBar.value <= 1)
        {
            // Adds 1/loadingTime per second, so loadingTime 5 fills the bar in 5 seconds.
            loadingBar.value += 1 / loadingTime * Time.deltaTime;

            if (loadingBar.value > 0.7f && !ads1 )
            {
                ads1 = true;
                Debug.Log("Ad1 at inital ");
                AdsManager.Instance.ShowStartAppSplash();
            }
            if (loadingBar.value == 1)
            {
                Application.LoadLevel(1);
            }

            percent.text = loadingBar.value.ToString("0%");
        }
    }
}
