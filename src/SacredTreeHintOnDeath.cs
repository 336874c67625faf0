using System.Collections;
using UnityEngine;
using TMPro;

/// <summary>
/// Attach this script to the Sacred Tree prefab (or any enemy prefab).
/// When the object is destroyed it will show a small UI hint telling the player to go find the sacred tree.
/// Uses TutorialManager.tutorialText if available, otherwise falls back to a TextMeshProUGUI you can assign.
/// </summary>
public class SacredTreeHintOnDeath : MonoBehaviour
{
    [TextArea(1, 3)]
    public string message = "Najdi posvátný strom.";
    public float displayDuration = 4f;

    [Header("Fallback (volitelné)")]
    public TextMeshProUGUI fallbackText; // pokud chceš přiřadit ručně

    /// <summary>
    /// OnDestroy also runs on scene unload and when leaving play mode, so the hint can appear then
    /// too.
    /// </summary>
    void OnDestroy()
    {
        // Zobraz nápovědu při zničení objektu
        ShowHint();
    }

    private void ShowHint()
    {
        var manager = FindAnyObjectByType<TutorialManager>();
        if (manager != null && manager.tutorialText != null)
        {
            // Zastaví případné korutinové "skrytí" aby se text nezhasl dříve, než má
            manager.StopAllCoroutines();

            manager.tutorialText.gameObject.SetActive(true);
            manager.tutorialText.text = message;

            // Skryj po displayDuration pomocí naší vlastní korutiny
            manager.StartCoroutine(HideAfter(manager.tutorialText, displayDuration));
            return;
        }

        // Fallback: zajisti, že fallbackText existuje a zobraz
        if (fallbackText != null)
        {
            fallbackText.gameObject.SetActive(true);
            fallbackText.text = message;
            // Run on the text: a coroutine started on this object stops as it is destroyed.
            fallbackText.StartCoroutine(HideAfter(fallbackText, displayDuration));
            return;
        }

        // Ultimate fallback: jenom log
        Debug.Log("[SacredTreeHintOnDeath] " + message);
    }

    private IEnumerator HideAfter(TextMeshProUGUI target, float seconds)
    {
        yield return new WaitForSeconds(seconds);
        // The text may have been destroyed during the wait, for example by a scene change.
        if (target != null)
        {
            target.text = "";
            target.gameObject.SetActive(false);
        }
    }
}
