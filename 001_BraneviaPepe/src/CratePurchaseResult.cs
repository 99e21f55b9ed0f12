/*
 * Holds the crate of a purchase result in one public field.
 */
using Branevia.Pepe.Business.Gameplay.Inventory;

public class CratePurchaseResultGlobal
{
  public PlayerItemCrate Crate;
}
