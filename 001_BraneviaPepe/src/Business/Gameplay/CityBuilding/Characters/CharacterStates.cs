/*
 * Character states, with None first, so it is the default value.
 */
namespace Branevia.Pepe.Business.Gameplay.CityBuilding.Characters
{
  public enum CharacterStates
  {
    None,
    Selected,
    Idle,
    Walking
  }
}
