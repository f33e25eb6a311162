using UnityEngine;

/// <summary>
/// The cart view on Title. It holds its own message dialog, which handles Escape while it shows.
/// </summary>
public class CartControl : MonoBehaviour
{
    private MessageDialog m_MessageDialog;

    void Start()
    {
        m_MessageDialog = transform.Find("MessageDialog").GetComponent<MessageDialog>();
    }

    public bool IsDialogShowing()
    {
        return m_MessageDialog.IsShowing();
    }
}
