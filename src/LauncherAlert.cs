/*
 * Fills in a two-button alert dialog and reports which of its three buttons was pressed. Awake
 * caches the title, content, buttons and button labels by child path. InitAlert, called
 * afterwards, sets the texts and wires each button to run the callback with a code and then
 * destroy the dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class LauncherAlert : MonoBehaviour
{

    private Text title;
    private Text content;

    private Button btn1;
    private Text btn1Txt;
    private Button btn2;
    private Text btn2Txt;

    private Button btnClose;

    void Awake()
    {
        // Children are found by fixed paths; btn1 is the cancel button and btn2 the confirm
        // button.
        title = transform.Find("Lbl_Title").GetComponent<Text>();
        content = transform.Find("Lbl_Content").GetComponent<Text>();
        btn1 = transform.Find("Op/Btn_Cancel").GetComponent<Button>();
        btn2 = transform.Find("Op/Btn_Sure").GetComponent<Button>();
        btnClose = transform.Find("btn_close").GetComponent<Button>();

        btn1Txt = btn1.transform.Find("Text").GetComponent<Text>();
        btn2Txt = btn2.transform.Find("Text").GetComponent<Text>();
    }

    /// <summary>
    /// Codes passed to callBack are 1 for Btn_Cancel, 2 for Btn_Sure and 3 for btn_close; callBack
    /// may be null. Each call adds new listeners, so calling this twice on one dialog makes one
    /// click run both callbacks.
    /// </summary>
    public void InitAlert(string title, string msg, string btn1Txt, string btn2Txt, LauncherAlertCallBack callBack = null)
    {
        // If Awake has not run yet, or a child lacks the expected component, the field is null and
        // that step is skipped.
        if (this.title != null)
        {
            this.title.text = title;
        }
        if (content != null)
        {
            content.text = msg;
        }

        if (this.btn1Txt != null)
        {
            this.btn1Txt.text = btn1Txt;
        }
        if (this.btn2Txt != null)
        {
            this.btn2Txt.text = btn2Txt;
        }

        if (btn1 != null)
        {
            btn1.onClick.AddListener(() =>
            {
                if (callBack != null)
                {
                    callBack(1);
                }
                // The callback runs first, while the dialog still exists; then the whole alert
                // GameObject is destroyed.
                Destroy(gameObject);
            });
        }
        if (btn2 != null)
        {
            btn2.onClick.AddListener(() =>
            {
                if (callBack != null)
                {
                    callBack(2);
                }
                Destroy(gameObject);
            });
        }
        if (btnClose != null)
        {
            btnClose.onClick.AddListener(() =>
            {
                if (callBack != null)
                {
                    callBack(3);
                }
                Destroy(gameObject);
            });
        }
    }

    private void Destory()
    {
        Resources.UnloadAsset(gameObject);
    }
}
