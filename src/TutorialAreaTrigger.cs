/*
 * Shows a message in the scene's TutorialManager text when the player enters this area, optionally
 * only once, and can hide it again on exit. It writes straight into the manager's shared text,
 * replacing whatever tutorial step was showing.
 */
using UnityEngine;
using TMPro;

/// <summary>
/// Trigger oblasti, který při vstupu hráče zobrazí text.
/// </summary>
[RequireComponent(typeof(Collider))]
public class TutorialAreaTrigger : MonoBehaviour
{
    [TextArea(2, 5)]
    public string message = "Dostal ses dál. Připrav se na boj!";
    public bool oneShot = true;
    public bool hideOnExit = false;

    private TutorialManager manager;
    private bool used;

    void Awake()
    {
        Collider col = GetComponent<Collider>();
        col.isTrigger = true;
    }

    void Start()
    {
        // The manager is looked up once. If it is missing, the trigger still runs but shows
        // nothing.
        manager = FindAnyObjectByType<TutorialManager>();
        if (manager == null)
        {
            Debug.LogWarning("TutorialAreaTrigger: Ve scéně chybí TutorialManager.");
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // used is set on every player entry, but it only blocks later entries when oneShot is
        // true.
        if (used && oneShot) return;
        if (!other.CompareTag("Player")) return;

        used = true;
        if (manager != null && manager.tutorialText != null)
        {
            manager.tutorialText.gameObject.SetActive(true);
            manager.tutorialText.text = message;
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (!hideOnExit) return;
        if (!other.CompareTag("Player")) return;
        // Exit clears the text whether or not this trigger set it.
        if (manager != null && manager.tutorialText != null)
        {
            manager.tutorialText.text = "";
            manager.tutorialText.gameObject.SetActive(false);
        }
    }
}
