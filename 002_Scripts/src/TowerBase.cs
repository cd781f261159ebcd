/*
 * A clickable build slot: hovering tints it while empty, a click asks TowerBuildingManager to
 * select it, and BuildTower pays for the blueprint, spawns its tower above the slot and links the
 * tower back so it can call SellTower. SellTower refunds half the cost through the blueprint and
 * frees the slot.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TowerBase : MonoBehaviour
{
    public Color hoverColor;
    public Color notEnoughMoneyColor;
    public Vector3 positionOffset;
    
    [HideInInspector]
    public GameObject tower;
    [HideInInspector]
    public TowerBlueprint towerBlueprint;

    private Renderer _renderer;
    private Color _startColor;

    private TowerBuildingManager _buildManager;
    private bool _hasTower;

    // Use this for initialization
    void Start()
    {
        _renderer = GetComponent<Renderer>();
        _startColor = _renderer.material.color;
        _buildManager = TowerBuildingManager.instance;

        _hasTower = false;
    }

    public Vector3 GetBuildPosition()
    {
        return transform.position + positionOffset;
    }

    void OnMouseDown()
    {
        // Clicks landing on UI are ignored.
        if (EventSystem.current.IsPointerOverGameObject())
            return;

        if (!_hasTower)
        {
            _buildManager.SelectTowerBase(this);
            return;
        }
    }

    public void BuildTower(TowerBlueprint blueprint)
    {
        // HasMoney checks the manager's chosen blueprint; a shortfall tints the slot and a
        // coroutine restores its colour after 2 s.
        if (_buildManager.HasMoney())
        {
            _renderer.material.color = hoverColor;
        }
        else
        {
            _renderer.material.color = notEnoughMoneyColor;
            StartCoroutine(DelayedToDefaultColor());
        }

        // With too little money nothing is spent and the slot stays empty.
        if (PlayerStats.Money < blueprint.cost)
        {
            Debug.Log("Not enough money to build that!");
            return;
        }

        PlayerStats.Money -= blueprint.cost;
        GameObject towerObject = Instantiate(blueprint.prefab, GetBuildPosition(), Quaternion.identity);
        Tower towerScript = towerObject.GetComponent<Tower>();
        towerScript.SetTowerBase(this);
        tower = towerObject;

        towerBlueprint = blueprint;

        // The build effect removes itself after 5 s.
        GameObject effect = Instantiate(_buildManager.buildEffect, GetBuildPosition(), Quaternion.identity);
        Destroy(effect, 5f);

        _hasTower = true;
        _renderer.material.color = _startColor;

        Debug.Log("Tower build!");
    }

    public void SellTower()
    {
        PlayerStats.Money += towerBlueprint.GetSellAmount();

        GameObject effect = Instantiate(_buildManager.sellEffect, GetBuildPosition(), Quaternion.identity);
        Destroy(effect, 5f);

        // The tower object is destroyed and the slot accepts a new build.
        Destroy(tower);
        towerBlueprint = null;
        _hasTower = false;
    }

    void OnMouseEnter()
    {
        if (EventSystem.current.IsPointerOverGameObject())
            return;

        if (_hasTower)
        {
            return;
        }

        _renderer.material.color = hoverColor;
    }

    void OnMouseExit()
    {
        ToDefaultColor();
    }
    
    System.Collections.IEnumerator DelayedToDefaultColor()
    {
        yield return new WaitForSeconds(2);
        ToDefaultColor();
    }

    public void ToDefaultColor()
    {
        _renderer.material.color = _startColor;
    }
}
