/*
 * Keeps UI panels mutually exclusive. On Awake, it collects the direct children whose names end in
 * "Panel" and shows the first one. SwitchToPanel activates one panel and deactivates the others,
 * logs the screen name to analytics, and shows or hides the Twitter button and the Yuuros overlay
 * according to the panel's name prefix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIManager : MonoBehaviour
{
    public GoogleAnalyticsV3 Analytics;

	public GameObject TwitterButton;
    public GameObject YuurosOverlay;

    // Indepentend overlays
    public GameObject SaveMeOverlay;
    public GameObject GameOverOverlay;
    public GameObject PauseOverlay;
    public GameObject ShopPanel;
    public GameObject ConnectPanel;
    public GameObject RateMeOverlay;
    public GameObject IngamePanel;
    public GameObject PowerupSelectionPanel;
	public GameObject NewAppOverlay;
    public GameObject ConnectIndicator;

    private List<GameObject> panels;

    private void Awake()
    {
        // The UI object survives scene loads, so the panel list stays valid across scenes.
        DontDestroyOnLoad(gameObject);

        panels = new List<GameObject>();
        foreach (Transform child in this.transform)
        {
            // Only direct children are checked, so a panel nested deeper or named differently is
            // never switched.
            if (child.gameObject.name.EndsWith("Panel"))
            {
                panels.Add(child.gameObject);
            }
        }

        // The first matching child in hierarchy order becomes the start panel, and Awake fails if
        // no child matches.
        this.SwitchToPanel(panels[0]);
    }

    public void SwitchToPanel(GameObject panel)
    {
		// The target is activated before the others are deactivated. A panel outside the list is
		// also activated, but it is not tracked.
		panel.SetActive (true);
        foreach (GameObject p in panels.Where(p => p != panel))
        {
            p.SetActive(false);
        }

        Analytics.LogScreen(panel.name);

        // Credits, Settings, PowerUpsSelection and InGame panels hide the Twitter button, and only
        // InGame panels also hide the Yuuros overlay.
        bool hideTwitter = panel.name.StartsWith("Credits") || panel.name.StartsWith("Settings") || panel.name.StartsWith("PowerUpsSelection") || panel.name.StartsWith("InGame");
        bool hideYuuros = panel.name.StartsWith("InGame");

        TwitterButton.SetActive(!hideTwitter);
        YuurosOverlay.SetActive(!hideYuuros);
    }
}
