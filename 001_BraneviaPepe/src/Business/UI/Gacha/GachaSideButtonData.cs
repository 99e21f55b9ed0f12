/*
 * Per-gacha data that a side button slot hands to the button view model it instantiates.
 * GachaRegionViewModel rewrites IsToggleEnabled when the selected gacha changes.
 */
using System;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.Business.UI.Gacha
{
  public class GachaSideButtonData
  {
    public string GachaTag;
    public GIGacha Gacha;
    public Action<string> SelectGachaCallback;
    public Sprite SideButtonImage;
    public ToggleGroup GroupToggle;
    public bool IsRegional;
    public bool IsToggleEnabled;
    public short Weight;
  }
}
