/*
 * Fades a renderer's material alpha toward 1 or 0 at fadeSpeed per second. It activates the object
 * at the start of a fade-in and deactivates it once fully faded out.
 */
using UnityEngine;

public class RendererFader : MonoBehaviour
{
    public float fadeSpeed = 1f;
    public Renderer myRenderer;
    /// <summary>
    /// Alpha starts at 0, so the first fade-in begins from invisible.
    /// </summary>
    Color myColor = new Color(1, 1, 1, 0);

    float currentAlphaTarget;

    bool fade;

    public void SetColor(Color color)
    {
        myColor = color;
        myRenderer.material.color = myColor;
    }

    public void SetFade(bool fadeIn)
    {
        fade = true;
        // A fade-in retargets only when the target is 0, and a fade-out only when it is 1, so
        // repeated calls in the same direction do not restart the fade.
        if (fadeIn && currentAlphaTarget < Mathf.Epsilon)
        {
            gameObject.SetActive(true);
            currentAlphaTarget = 1;
        }
        if (!fadeIn && Mathf.Approximately(currentAlphaTarget, 1f))
        {
            currentAlphaTarget = 0f;
            // Update disables the component after a finished fade-in, so a fade-out must enable it
            // again.
            enabled = true;
        }

        SetColor(myColor);
    }

    private void Update()
    {
        if (fade)
        {
            // Steps by at most fadeSpeed * deltaTime; with fadeSpeed 1 at 60 fps that is about
            // 0.017 per frame, a full fade in about one second.
            myColor.a = Mathf.MoveTowards(myColor.a, currentAlphaTarget, fadeSpeed * Time.deltaTime);
            SetColor(myColor);
        }
        if (currentAlphaTarget > Mathf.Epsilon)
        {
            if (Mathf.Approximately(myColor.a, 1f))
            {
                myColor.a = 1f;
                SetColor(myColor);
                fade = false;
                enabled = false;
            }
        }
        else if (Mathf.Approximately(myColor.a, 0f))
        {
            myColor.a = 0f;
            SetColor(myColor);
            // After a fade-out the whole object is deactivated instead of only the component.
            gameObject.SetActive(false);
            fade = false;
        }
    }
}
