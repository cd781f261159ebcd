/*
 * Fades a full-screen image's black alpha along a curve. On start it fades in from curve(1) to
 * curve(0), and FadeTo fades out over the given time before loading a scene.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SceneFader : MonoBehaviour
{
    public Image img;
    public AnimationCurve curve;

    void Start()
    {
        StartCoroutine(FadeIn());
    }

    public void FadeTo(string scene, float time = 1f)
    {
        StartCoroutine(FadeOut(scene, time));
    }

    private IEnumerator FadeIn(float time = 1f)
    {
        while (time > 0f)
        {
            time -= Time.deltaTime;
            float a = curve.Evaluate(time);
            img.color = new Color(0, 0, 0, a);
            // Returning 0 waits one frame, so each step uses that frame's deltaTime.
            yield return 0;
        }
    }
    
    private IEnumerator FadeOut(string scene, float time = 1f)
    {
        float t = 0f;
        while (t < time)
        {
            t += Time.deltaTime;
            float a = curve.Evaluate(t);
            img.color = new Color(0, 0, 0, a);
            yield return 0;
        }

        SceneManager.LoadScene(scene);
    }
}
