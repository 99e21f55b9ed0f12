/*
 * A Unity asset that holds four arrays of game items and can walk all potions, regions, tokens and
 * currencies, in that order, with one callback.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using UnityEngine;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem
{
	public class GameItemSetup : ScriptableObject
	{
		public GIPotion[] potions = new GIPotion[0];
		public GIRegion[] regions = new GIRegion[0];
		public GIToken[] tokens = new GIToken[0];
		public GICurrency[] currencies = new GICurrency[0];

		/// <summary>
		/// Visits every element with an index loop. The base-item callback passed from ForAll fits
		/// each typed array because Action is contravariant.
		/// </summary>
		private static void ForEach<T>(IList<T> array, Action<T> action) where T : GIBaseItem
		{
			for (var i = 0; i < array.Count; i++)
			{
				action(array[i]);
			}
		}

		public void ForAll(Action<GIBaseItem> action)
		{
			ForEach(potions, action);
			ForEach(regions, action);
			ForEach(tokens, action);
			ForEach(currencies, action);
		}
	}
}
