/*
 * Returns the player to the menu: the first Player-tagged collider that enters this trigger
 * schedules a load of menuSceneName after delay seconds.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(Collider))]
public class ReturnToMenuOnTrigger : MonoBehaviour
{
    [Header("Nastavení")]
    [Tooltip("Název scény, do které se má hráč vrátit.")]
    public string menuSceneName = "MenuScene";

    [Tooltip("Zpoždění (v sekundách) před přechodem do menu.")]
    public float delay = 2f;

    private bool triggered = false;

    void Start()
    {
        // Ujistíme se, že collider je typu Trigger
        Collider col = GetComponent<Collider>();
        // Forced in Start so that OnTriggerEnter fires even if the collider was set up as solid.
        col.isTrigger = true;
    }

    private void OnTriggerEnter(Collider other)
    {
        // Later entries are ignored, so only one scene load is ever scheduled.
        if (triggered) return;
        
        // Předpokládá se, že hráč má Tag "Player"
        if (other.CompareTag("Player"))
        {
            triggered = true;
            Debug.Log("Hráč našel posvátný strom. Návrat do menu za " + delay + " s.");
            Invoke(nameof(ReturnToMenu), delay);
        }
    }

    private void ReturnToMenu()
    {
        SceneManager.LoadScene(menuSceneName);
    }
}
