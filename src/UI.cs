/*
 * Sets the top and bottom UI margins once on Awake. Screens taller than 2:1 (for example
 * 2340x1080, about 2.17) get larger margins, and the canvas scaler is switched to match width.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI : BaseSceneManager<UI> {

    [SerializeField]
    private RectTransform uiMargins;

    private void Awake() {
        UpdateMargins();
    }

    public void UpdateMargins() {
        float topMargin = 0.0f;
        float bottomMargin = 170f;
        if((float)Screen.height / (float)Screen.width > 2f) {
            topMargin = -100f;
            bottomMargin = 250f;
            GetComponent<CanvasScaler>().matchWidthOrHeight = 0f;
        }
        uiMargins.offsetMax = new Vector2(0f, topMargin);
        uiMargins.offsetMin = new Vector2(0f, bottomMargin);
    }
}
