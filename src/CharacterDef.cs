/*
 * Plain data holder naming a character's class, server reference, prefab, weapon attachment,
 * default gear and sound effects, with VFX and SFX handler name lists that start empty.
 */
using System.Collections.Generic;

public class CharacterDef
{
    public string className;
    public string serverReferenceName;
    public string characterPrefab;
    public string weaponAttachBone;
    public bool forceAttachBone;
    public string defaultWeaponName;
    public string defaultArmourName;
    public string deathSFX;
    public string weaponSwingSFX;
    public string characterHurtSFX;
    public List<string> vfxHandlerName = new List<string>();
    public List<string> sfxHandlerName = new List<string>();
}
