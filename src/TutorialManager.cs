/*
 * Runs a linear tutorial driven by the Enter key. Start lays out the shared tutorialText and shows
 * step 0. Each Enter press shows the next string in steps, and after the last one the text is
 * hidden two seconds later and Enter stops being read. TutorialAreaTrigger and
 * SacredTreeHintOnDeath also write to tutorialText, so its layout comes from here.
 */
using UnityEngine;
using TMPro;
using UnityEngine.InputSystem;

public class TutorialManager : MonoBehaviour
{

    [Header("UI Elements")]
    public TextMeshProUGUI tutorialText;

    [Header("Texty tutoriálu")]
    [TextArea(2, 5)]
    public string[] steps = new string[]
    {
        // 0
        "Probuď se, mladý Tao Tei... (stiskni Enter)",
        // 1
        "Tvé oči se poprvé otevírají do světa, který neznáš. Vzduch je těžký, les kolem tebe dýchá a všude slyšíš ozvěnu dávné bitvy.",
        // 2
        "Byl jsi stvořen z vůle Královny — aby ses stal nástrojem její moci. Tvým posláním je dostat se za Velkou zeď, která odděluje náš svět od světa lidí.",
        // 3
        "Za zdí se skrývá to, co kdysi zničilo rovnováhu. Královna tě poslala, abys zjistil, co se tam skrývá... a přinesl odpovědi.",
        // 4
        "Ale nejprve se nauč přežít. Použij klávesy W, A, S, D a najdi cestu z temného lesa.",
        // 5
        "Rozhlédni se kolem sebe pomocí myši – svět tě pozoruje stejně, jako ty pozoruješ jeho.",
        // 6
        "Pocítíš sílu svých nohou — stiskni mezerník, abys skočil a překonal překážky.",
        // 7
        "Nadešel čas vykročit. Hlas Královny tě volá... Tvůj osud začíná právě teď."
    };

    /// <summary>
    /// Index into steps of the text currently shown; only NextStep advances it.
    /// </summary>
    private int currentStep = 0;
    /// <summary>
    /// Set by EndTutorial; once true, Update stops reading Enter.
    /// </summary>
    private bool tutorialEnded = false;

    [Header("Rozvržení textu")]
    public float marginLeft = 150f;
    public float marginRight = 150f;
    public float marginTop = 220f;
    public float marginBottom = 220f;
    public float fontSize = 42f;

    void Start()
    {
        if (tutorialText != null)
        {
            RectTransform rt = tutorialText.rectTransform;

            // 1) Reset transformace
            rt.localScale = Vector3.one;

            // 2) Nastavení anchorů přes celou plochu
            rt.anchorMin = new Vector2(0, 0);
            // Anchors stretch over the whole parent, so the offsets below act as margins from each
            // edge.
            rt.anchorMax = new Vector2(1, 1);
            rt.pivot = new Vector2(0.5f, 0.5f);

            // 3) Okraje
            rt.offsetMin = new Vector2(marginLeft, marginBottom);
            // offsetMax is measured from the top-right corner, hence the negative values. With the
            // default margins on a 1920x1080 canvas, the box is 1620 by 640.
            rt.offsetMax = new Vector2(-marginRight, -marginTop);

            tutorialText.enableWordWrapping = true;
            // Text zarovnaný na střed
            tutorialText.alignment = TextAlignmentOptions.Center;

            tutorialText.fontSize = fontSize;

            // aby neblokoval UI
            tutorialText.raycastTarget = false;
        }

        ShowStep(0);
    }

    void Update()
    {
        if (tutorialEnded)
            return;

        // Keyboard.current is null when no keyboard is connected, so the check avoids reading a
        // missing device.
        if (Keyboard.current != null && Keyboard.current.enterKey.wasPressedThisFrame)
        {
            NextStep();
        }
    }

    void ShowStep(int index)
    {
        if (tutorialText == null) return;

        if (index < steps.Length)
        {
            tutorialText.text = steps[index];
            tutorialText.gameObject.SetActive(true);
        }
        else
        {
            // Reached only if index is past the end, for example from Start when steps is empty.
            EndTutorial();
        }
    }

    public void NextStep()
    {
        // With the default 8 steps, Enter on step 7 makes currentStep 8, which ends the tutorial
        // instead of showing more text.
        currentStep++;
        if (currentStep < steps.Length)
        {
            ShowStep(currentStep);
        }
        else
        {
            EndTutorial();
        }
    }

    void EndTutorial()
    {
        tutorialEnded = true;
        // Invoke runs on scaled time, so with timeScale at 0 the hide waits until time runs again.
        Invoke(nameof(HideText), 2f);
    }

    void HideText()
    {
        if (tutorialText != null)
        {
            tutorialText.text = "";
            tutorialText.gameObject.SetActive(false);
        }
    }
}
