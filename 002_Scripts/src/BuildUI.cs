/*
 * Shows a build panel over a chosen tower base and hands the picked tower blueprint to the shared
 * TowerBuildingManager. SetTarget moves the panel to the base's build position and shows it, and
 * each button passes one of three blueprints to the manager. Pointer enter and exit keep the
 * manager's isOverBuildUI flag in step, and leaving the panel also deselects the base.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class BuildUI : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public GameObject ui;

    //build towers buttons
    public Text buildCostFarmer;
    public Button buildButtonFarmer;
    public Text buildCostFarmerette;
    public Button buildButtonFarmerette;
    public Text buildCostDog;
    public Button buildButtonDog;
    //towers
    public TowerBlueprint farmerTower;
    public TowerBlueprint farmeretteTower;
    public TowerBlueprint dogTower;

    private TowerBuildingManager _towerBuildingManager;

    private TowerBase _target;

    // Start is called before the first frame update
    void Start()
    {
        // Cached in Start, so the manager's instance must already be set when this Start runs.
        _towerBuildingManager = TowerBuildingManager.instance;

        // The cost labels are filled only when all three blueprints are assigned; otherwise they
        // keep their editor text.
        if (farmerTower != null && farmeretteTower != null && dogTower != null)
        {
            buildCostFarmer.text = $"{farmerTower.cost} €";
            buildCostFarmerette.text = $"{farmeretteTower.cost} €";
            buildCostDog.text = $"{dogTower.cost} €";
        }
    }

    public void SetTarget(TowerBase target)
    {
        _target = target;

        transform.position = _target.GetBuildPosition();

        ui.SetActive(true);
    }

    public void Hide()
    {
        ui.SetActive(false);
    }

    //functions for when buttons are pressed
    public void SelectFarmerTower()
    {
        Debug.Log("Farmer Tower Selected");
        _towerBuildingManager.SelectTowerToBuild(farmerTower);
    }

    public void SelectFarmeretteTower()
    {
        Debug.Log("Farmerette Tower Selected");
        _towerBuildingManager.SelectTowerToBuild(farmeretteTower);
    }

    public void SelectDogTower()
    {
        Debug.Log("Dog Tower Selected");
        _towerBuildingManager.SelectTowerToBuild(dogTower);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
       _towerBuildingManager.isOverBuildUI = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // Leaving the panel both clears the flag and drops the selected base.
        _towerBuildingManager.isOverBuildUI = false;
        _towerBuildingManager.DeselectTowerBase();
    }
}
