/*
 * Artifact tab: a scroll table made of a header row plus one cell per artifact, cloned from a
 * template cell that is destroyed after cloning. Rows are put in display order once, at Init. Buy
 * and sell events make every cell redraw at once. A fragment change only flags the table through
 * NeedUpdate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UiArtifactsTabContent : UiTabContent
{
    [SerializeField] private UiScrollTable uiScrollTable;
    [SerializeField] private UiArtifactTopCell uiArtifactTopCell;
    [SerializeField] private UiArtifactCell uiArtifactCellPrefab;

    private void OnEnable()
    {
        GameController.onBuyArtifact += OnBuyArtifact;
        GameController.onSellArtifact += OnSellArtifact;
        GameController.onFragmentsChanged += OnFragmentsChanged;
    }

    private void OnDisable()
    {
        GameController.onBuyArtifact -= OnBuyArtifact;
        GameController.onSellArtifact -= OnSellArtifact;
        GameController.onFragmentsChanged -= OnFragmentsChanged;
    }

    private void OnBuyArtifact(int value)
    {
        ForcedUpdateContent();
    }

    private void OnSellArtifact(int value)
    {
        ForcedUpdateContent();
    }

    private void OnFragmentsChanged(long value)
    {
        UpdateContent();
    }

    protected override void Init()
    {
        base.Init();

        uiScrollTable.Init();
        uiArtifactTopCell.Init();

        // Cell i shows Artifacts[i]; SortingContent finds cells by artifact.id, so each id must
        // equal that artifact's position in the list.
        UiArtifactCell[] uiArtifactCells = new UiArtifactCell[GameConfig.Instance.artifactCount];

        for (int i = 0; i < uiArtifactCells.Length; i++)
        {
            // Clones get the template's parent, so they sit in the same layout container.
            uiArtifactCells[i] = Instantiate(uiArtifactCellPrefab, uiArtifactCellPrefab.transform.parent);
            uiArtifactCells[i].Init(DataCenter.Instance.ArtifactManager.Artifacts[i]);
        }

        SortingContent(uiArtifactCells);

        // The template is destroyed only after all the clones exist, because each Instantiate
        // copies it.
        Destroy(uiArtifactCellPrefab.gameObject);

        // The header goes first in the table's cell list, ahead of the artifact cells.
        uiScrollTable.uiScrollCells.Add(uiArtifactTopCell);
        uiScrollTable.uiScrollCells.AddRange(uiArtifactCells);

        uiScrollTable.ForcedUpdateCells();
    }

    public override void UpdateContent()
    {
        base.UpdateContent();

        uiScrollTable.NeedUpdate();
    }

    private void ForcedUpdateContent()
    {
        uiScrollTable.ForcedUpdateCells();
    }
    
    private void SortingContent(UiArtifactCell[] uiArtifactCells)
    {
        List<Artifact> sortedArtifacts = DataCenter.Instance.ArtifactManager.Artifacts.ToList();

        // Owned artifacts come before unowned ones, and higher rarity comes first within each
        // group: an owned rarity 1 artifact sorts ahead of an unowned rarity 3 one. List.Sort is
        // not stable, so equal rarities have no set order.
        sortedArtifacts.Sort((Artifact x, Artifact y) =>
        {
            if (x.Level > 0 && y.Level > 0)
            {
                return y.rarity.CompareTo(x.rarity);
            }
            else if (x.Level > 0)
            {
                return -1;
            }
            else if (y.Level > 0)
            {
                return 1;
            }
            else
            {
                return y.rarity.CompareTo(x.rarity);
            }
        });

        foreach (Artifact artifact in sortedArtifacts)
        {
            // Each call moves that cell to the end, so after the loop the cells' sibling order
            // follows sortedArtifacts.
            uiArtifactCells[artifact.id].UpGameObject();
        }
    }
}
