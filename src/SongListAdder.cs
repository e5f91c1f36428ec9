/*
 * Fills a list container with copies of an item prefab once, then collects the texts, scrollers
 * and images of each active row and hands them to the song select screen. It also sizes the scroll
 * content to reach the lowest row. Initialize, either directly or through EnsureReady, must run
 * before RefreshPanelsD so that there are rows to collect. The initialized flag stops repeat calls
 * from spawning duplicate rows.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SongListAdder : MonoBehaviour
{
    public GameObject ItemPrefab;

    public GameObject ListContainer;

    public SongSelect SongSelectScreen;

    private RectTransform canvasRect;

    private float itemHeight;

    private Vector2 referenceResolution;

    private bool initialized;

    public List<GameObject> SpawnedItems;

    public RectTransform PanelRect;

    public RectTransform ContentRect;

    [SerializeField] private Canvas mainCanvas;

    public bool EnsureReady()
    {
        if (!initialized)
        {
            Initialize();
        }

        return false;
    }

    public void Initialize()
    {
        if (!initialized)
        {
            referenceResolution = mainCanvas.GetComponent<CanvasScaler>().referenceResolution;
            canvasRect = mainCanvas.GetComponent<RectTransform>();
            // Row height comes from the prefab's LayoutElement minHeight.
            itemHeight = ItemPrefab.GetComponent<LayoutElement>().minHeight;
            // Spawns ItemCount rows; a count of zero or less spawns none.
            for (var i = 0; i < ItemCount; i++)
            {
                Instantiate(ItemPrefab, ListContainer.transform);
            }

            // Set only after every row is spawned, so later calls return at once.
            initialized = true;
        }
    }

    public int ItemCount = 15;

    public void RefreshPanelsD()
    {
        var panels = new List<SongSelectPanel>(ListContainer.transform.childCount);
        var firstTexts = new List<TextMeshProUGUI>(panels.Count);
        var secondTexts = new List<TextMeshProUGUI>(panels.Count);
        var fourthTexts = new List<TextMeshProUGUI>(panels.Count);
        var thirdTexts = new List<TextMeshProUGUI>(panels.Count);
        var firstScrollers = new List<ScrollingText>(panels.Count);
        var secondScrollers = new List<ScrollingText>(panels.Count);
        var firstImages = new List<Image>(panels.Count);
        var secondImages = new List<Image>(panels.Count);
        var thirdImages = new List<Image>(panels.Count);
        // This starting floor keeps the content height at least 800 (789 + 11), even when there
        // are few rows.
        var lowestY = -789f;
        foreach (Transform child in ListContainer.transform)
        {
            if (child.gameObject.activeSelf)
            {
                // Each active row must hold at least four TextMeshProUGUI and four Image
                // components in this order, or the indexing below throws; images[1] is never used.
                var texts = child.gameObject.GetComponentsInChildren<TextMeshProUGUI>();
                var images = child.gameObject.GetComponentsInChildren<Image>();
                panels.Add(child.gameObject.GetComponentInChildren<SongSelectPanel>());
                firstTexts.Add(texts[0]);
                firstScrollers.Add(texts[0].GetComponent<ScrollingText>());
                secondTexts.Add(texts[1]);
                secondScrollers.Add(texts[1].GetComponent<ScrollingText>());
                thirdTexts.Add(texts[2]);
                fourthTexts.Add(texts[3]);
                firstImages.Add(images[0]);
                secondImages.Add(images[2]);
                thirdImages.Add(images[3]);
                // Keeps the most negative anchored y: rows at -100 and -900 give -900, so the
                // content height becomes 911.
                if ((child as RectTransform).anchoredPosition.y < lowestY)
                {
                    lowestY = (child as RectTransform).anchoredPosition.y;
                }
            }
        }

        // Inactive children are skipped, so every array covers only visible rows, in child order.
        SongSelectScreen.songPanels = panels.ToArray();
        SongSelectScreen.SetPanelWidgets(secondTexts.ToArray(), fourthTexts.ToArray(), firstScrollers.ToArray(), secondScrollers.ToArray(),
            secondImages.ToArray(), thirdTexts.ToArray(), thirdImages.ToArray());
        SongSelectScreen.SetTitleTexts(firstTexts.ToArray());
        SongSelectScreen.panelImages = firstImages.ToArray();
        ContentRect.sizeDelta =
            new Vector2(ContentRect.sizeDelta.x, Mathf.Abs(lowestY) + 11f);
    }
}
