/*
 * Finds which of the serialized icon atlases holds a sprite with a given name and points a UI
 * sprite at it. Callers use the static method, which reads the instance stored in Awake, so that
 * Awake must run before any lookup. The string constants are name prefixes and names shared with
 * callers.
 */
using UnityEngine;

public class AtlasManager : MonoBehaviour
{

    public const string MoneySymbolName = "upcoin";
    public const string DiamondSymbolName = "Diamant";
    public const string ExperienceSymbolName = "Level";

    public const string ItemSymbolName = "Icon_";
    public const string BuildingSymbolName = "Icon_b_";
    public const string AnimalSymbolName = "Icon_a_";
    public const string ToolboxSymbolName = "Icon_t_";
    public const string CustomerSymbolName = "Kunde_";
    public const string ServantSymbolName = "Servant";


    /// <summary>
    /// 0: MainGui
    /// 1: Icons
    /// 2: Icons2
    /// 3: Icons3
    /// 4: Icons4
    /// 5: Icons5
    /// 6: Icons_Top
    /// 7: Icons_Trans
    /// 8: Icons_ATM
    /// 9: Icons_New
    /// 10: IconsWorld
    /// 11: env_food_icons
    /// 12: Icons_New2
    /// 13: Icons_New3
    /// 14: Level-Icons
    /// 15: HelpIcons1
    /// 16: Fertig_Icons
    /// </summary>
    [SerializeField]
    private UIAtlas[] iconAtlases;
    

    private static AtlasManager instance;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Scans the atlases in array order and takes the first one whose sprite list has an exact name
    /// match. If the same name is in two atlases, it always resolves to the earlier index.
    /// </summary>
    public static UIAtlas SetIconAtlas(string spriteName, ref UISprite sprite) {
        foreach (UIAtlas atlas in instance.iconAtlases) {
            if (atlas.spriteList.Exists(obj => obj.name == spriteName)) {
                sprite.atlas = atlas;
                sprite.spriteName = spriteName;
                return atlas;
            }
        }
        // When no atlas matches, the sprite keeps whatever atlas it had, but its name is blanked.
        // The null return tells the caller that nothing was found.
        sprite.spriteName = string.Empty;
        return null;
    }
}
