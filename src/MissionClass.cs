/*
 * Describes one mission and fills its images, description and weapon list from a level config.
 */
using UnityEngine;

public class MissionClass
{
    public int Id;
    public string Name;
    public int PlayerShipId;
    public int ChapterId;
    public string Description;
    public GameObject Prefab;
    public Texture2D TitleImage;
    public Texture2D CommanderImage;
    public Texture2D ShipImage;
    public LevelConfig Config;

    public Weapon[] Weapons;

    public override string ToString()
    {
        return string.Format("[MissionClass]. Id={0}, Name={1}", Id, Name);
    }

    /// <summary>
    /// Id and ChapterId must be set before this call, because the asset paths and the description
    /// key use them. L must also be initialized.
    /// </summary>
    public void LoadConfig(LevelConfig config)
    {
        Config = config;
        PlayerShipId = Config.PlayerShipId;

        // ChapterId is zero-based here, so chapter 0 loads chapter_pic_1. A missing asset leaves
        // the field null.
        TitleImage = Resources.Load(string.Format("_Bundle/LevelsBundle/Levels/chapter_pic_{0}", ChapterId + 1)) as Texture2D;
        CommanderImage = Resources.Load (string.Format("_Bundle/LevelsBundle/Levels/commander_pic_{0}", ChapterId + 1)) as Texture2D;
        ShipImage = Resources.Load(string.Format("_Bundle/ShipsBundle/Ships/Prefabs/ship_{0}_icon", Config.PlayerShipId)) as Texture2D;
        Description = L._("mission_obj_" + Id.ToString());

        Weapons = new Weapon[Config.Weapons.Length];

        for (int i = 0; i < Config.Weapons.Length; i++)
        {
            // Each integer in the config is cast directly to a weapon type.
            Weapons[i] = new Weapon((WeaponTypeEnum)Config.Weapons[i]);
        }
    }
}
