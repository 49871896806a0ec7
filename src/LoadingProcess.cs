/*
 * Fills a progress bar and percentage label from 0 to 100 over about one second, then loads the
 * scene at build index 3 through a coroutine.
 */
using UnityEngine;
using System.Collections;

public class LoadingProcess : MonoBehaviour
{
    [SerializeField]
    UnityEngine.UI.Image process;    //  프로세스바
    [SerializeField]
    UnityEngine.UI.Text percent;     //  Text
    float M_Percent;                 //  확률

    // Use this for initialization
    void Start()
    {
        //   화면 설정
        Screen.SetResolution(1280, 720, true);

        //   초기화
        M_Percent = 0.0f;
    }

    IEnumerator Gaming()
    {
        yield return new WaitForSeconds(0.0f);
        UnityEngine.SceneManagement.SceneManager.LoadScene(3);
    }

    void Update()
    {
        // Returning here once full keeps the coroutine from being started again on later frames.
        if (M_Percent >= 100.0f)
            return;

        //  100이 되기 전이면
        if (M_Percent < 100.0f)
        {
            // At 0.016 s per frame this adds 1.6, so the bar reaches 100 after about one second.
            M_Percent += Time.deltaTime * 100.0f;

            //  가이드, 게이지바, 퍼센트 채우기
            process.fillAmount = M_Percent / 100.0f;
            percent.text = M_Percent.ToString("f0") + " %";
        }

        //  100이 되면
        if (M_Percent >= 100.0f)
        {
            // The last step can overshoot, e.g. 99.2 + 1.6 = 100.8, so the value is clamped.
            M_Percent = 100.0f;

            //   채우기
            percent.text = M_Percent.ToString("f0") + " %";

            StartCoroutine(Gaming());
        }
    }
}
