/*
 * Registers the last awakened main building as Instance. Its Initialize only stores the data and
 * enables it, skipping placement, construction and collider setup.
 */
using UnityEngine;

public class BuildingMain : Building
{
    public Animator Animator;

    public static BuildingMain Instance;

    protected override void Awake()
    {
        IsEnabled = true;

        Instance = this;
    }

    public override void Initialize(BuildingManager.BuildingData buildingData)
    {
        IsEnabled = true;

        data = buildingData;
    }
}
