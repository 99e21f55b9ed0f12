/*
 * Lists helper slots (EHelper) and sub-helper kinds (ESubHelper) as plain enums whose values count
 * up from 0 in declared order. EHelper has 45 members, from Camera1 = 0 to Undefined = 44, and
 * related names are not contiguous: StageProp2 is 3 but StageProp3 is 22. Because default(EHelper)
 * is Camera1 and default(ESubHelper) is Prop, an unset value is neither Undefined nor Custom.
 * Inserting a member renumbers every member after it.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Helpers
{
    public enum EHelper
    {
        Camera1,
        Camera2,
        StageProp1,
        StageProp2,
        Attacker,
        AttackerCamera,
        AttackerProp,
        CharacterVfx,
        Defender,
        DefenderCamera,
        DefenderProp,
        DefenderVfx,
        Attacker1,
        Attacker2,
        Attacker3,
        Defender1,
        Defender2,
        Defender3,
        Hidden,
        MirrorCamera,
        StageCamera,
        CharacterProp,
        StageProp3,
        StageProp4,
        StageProp5,
        Camera1Prop,
        Camera2Prop,
        DefenderFront,
        DefenderBack,
        AtkRef,
        DefRef,
		Custom,
        AtkRef2,
        DefRef2,
        Camera3,
        DefenderSetup,
        DefenderFrontSetup,
        DefenderBackSetup,
        DefRefSetup,
        DefRef2Setup,
        Def_Area_Stage,
        Def_Area,
        Atk_Area_Stage,
        Atk_Area,
        Undefined
    }

    public enum ESubHelper
    {
        Prop,
        Vfx,
        Vfx1,
        Vfx2,
        Vfx3,
        Camera,
        Custom
    }
}
