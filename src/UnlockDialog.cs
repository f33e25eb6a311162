/*
 * A modal unlock prompt that hides itself in Start and is opened by Show. Closing it by button or
 * Escape leaves isUnlock false, while OnUnlockClick closes it with isUnlock true. Callers poll
 * IsShowing and IsUnlock, and each Show resets the result.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnlockDialog : MonoBehaviour {

    private bool isUnlock;
    private bool isShowing;
    private Text txtMessage;

    public UnlockDialog() {
    }

    // Use this for initialization
    void Start() {
        txtMessage = transform.Find("Window/Text").GetComponent<Text>();
        gameObject.SetActive(false);
        isShowing = false;
        // Systems in any language other than Japanese get this English text; Japanese keeps the
        // text set on the object.
        if (Application.systemLanguage != SystemLanguage.Japanese) {
            txtMessage.text = "Temporarily unlock by watching a movie";
        }
    }

    public void Show() {
        gameObject.SetActive(true);
        isShowing = true;
        isUnlock = false;
    }

    public void OnClose() {
        gameObject.SetActive(false);
        isShowing = false;
    }

    public bool IsShowing() {
        return isShowing;
    }

    public bool IsUnlock() {
        return isUnlock;
    }

    // Update is called once per frame
    void Update() {
        if (IsShowing() && Input.GetKeyDown(KeyCode.Escape)) {
            OnClose();
        }
    }

    public void OnUnlockClick() {
        OnClose();
        isUnlock = true;
    }
}
