using System;
using System.Collections.Generic;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.Tutorial;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem
{
	/// <summary>
	/// Service that access, load and cache client data from game items
	/// </summary>
	public interface IGameItemService
	{
		/// <summary>
		/// Get all items by id
		/// </summary>
		/// <param name="append">the list that the items will be appended</param>
		/// <param name="gameItemIdList">the list with the gameItemIds to search for</param>
		/// <param name="T">type of the game item katalog</param>
		void GetGameItemsById<T>(IList<T> append, IList<string> gameItemIdList) where T : GIModel;

		/// <summary>
		/// Gets all items from a specific type, is also possible to add a validation filter
		/// </summary>
		/// <param name="append">the list that the items will be appended</param>
		/// <param name="giType">the game item katalog type</param>
		/// <param name="filter">the filter to use to get gameItems when getting the items</param>
		/// <param name="T">type of the game item katalog</param>
		void GetGameItemsByType<T>(IList<T> append, GameItemType giType = GameItemType.Unknown, Predicate<T> filter = null) where T : GIModel;

		/// <summary>
		/// Gets all items from a specific type, is also possible to add a validation filter
		/// </summary>
		/// <returns>list with product models of type T</returns>
		/// <param name="giType">the game item katalog type</param>
		/// <param name="T">type of the game item katalog</param>
		List<GIModel> GetGameItemsSourceByType(GameItemType giType = GameItemType.Unknown);

		/// <summary>
		/// Gets a GameItemModel by it's name and by server game item type
		/// </summary>
		/// <returns>GameItemModel found</returns>
		/// <param name="gameItemName">Name of the game item model to search for</param>
		/// <param name="giType">the game item category, used here to speedup score processing</param>
		/// <param name="T">type of the game item katalog</param>
		T GetGameItemByName<T>(string gameItemName, GameItemType giType = GameItemType.Unknown) where T : GIModel;

		/// <summary>
		/// Gets a GameItemModel by it's id and game item type
		/// </summary>
		/// <returns>GameItemModel found</returns>
		/// <param name="gameItemId">Id of the game item model to search for</param>
		/// <param name="giType">the game item category, used here to speedup score processing</param>
		/// <param name="T">type of the game item katalog</param>
		T GetGameItemById<T>(string gameItemId, GameItemType giType = GameItemType.Unknown) where T : GIModel;

		/// <summary>
		/// Gets all GameItemModels of Any type by it's name.
		/// </summary>
		/// <returns>IList<T> List with mathing gameItem models</returns>
		/// <param name="gameItemName">Name of the game item model to search for</param>
		/// <param name="T">type of the game item katalog</param>
		IList<T> GetGameItemByName<T>(GameItemType gameItemName) where T : GIModel;

		/// <summary>
		/// Checks if CLIENT STATIC DATA has items in this type
		/// 
		/// This does NOT check PLAYER DYNAMIC DATA,
		/// this information is more related to the context of the item
		/// and NOT of the existance in the game i.e: a client could have a character but not use it
		/// or have an empty inventory, but the character still will be a valid one
		/// </summary>
		/// <returns><c>true</c>, if inventory has type <item></c>, <c>false</c> otherwise.</returns>
		/// <param name="type">EInventoryType queried</param>
		bool HasType(GameItemType type); 

		/// <summary>
		/// Sets the tutorial models.
		/// </summary>
		/// <param name="models">Models.</param>
		void SetTutorialModels(TutorialModelsContent models);

		/// <summary>
		/// Adds a clientside gameitem to the master list
		/// </summary>
		/// <param name="item">Item.</param>
		void AddClientSideGameItem(GIModel item);
	}
}
