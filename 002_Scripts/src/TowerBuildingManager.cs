/*
 * A scene-wide singleton that tracks the selected build slot and the chosen blueprint, shows
 * BuildUI over the selected slot and forwards the build to it. Clicking the same slot again
 * deselects it.
 */
using UnityEngine;

public class TowerBuildingManager : MonoBehaviour
{
    public static TowerBuildingManager instance;

    public GameObject buildEffect;
    public GameObject sellEffect;

    public TowerBlueprint towerToBuild;
    private TowerBase _selectedBase;

    public BuildUI buildUI;

    [HideInInspector]
    public bool isOverBuildUI;

    void Awake()
    {
        // A second instance logs an error and leaves instance pointing at the first.
        if (instance != null)
        {
            Debug.LogError("More than one TowerBuildingManager in scene!");
            return;
        }
        instance = this;
    }

    public bool HasMoney()
    {
        // False with no blueprint chosen; money exactly equal to the cost counts as enough.
        return towerToBuild != null && !(PlayerStats.Money < towerToBuild.cost);
    }

    public void SelectTowerBase(TowerBase towerBase)
    {
        if (_selectedBase == towerBase)
        {
            DeselectTowerBase();
            return;
        }

        _selectedBase = towerBase;
        // Choosing a new slot clears any earlier blueprint choice.
        towerToBuild = null;
        
        buildUI.SetTarget(towerBase);
    }

    public void DeselectTowerBase()
    {
        if (_selectedBase != null)
        {
            _selectedBase.ToDefaultColor();
            _selectedBase = null;
            buildUI.Hide();
        }
    }

    public void SelectTowerToBuild(TowerBlueprint tower)
    {
        towerToBuild = tower;
        // A base must already be selected. It is deselected before the build attempt, so that
        // deselecting does not clear the red tint of a failed build at once.
        TowerBase selectedBase = _selectedBase;
        DeselectTowerBase();
        selectedBase.BuildTower(tower);
    }

    public TowerBlueprint GetTowerToBuild()
    {
        return towerToBuild;
    }
}
