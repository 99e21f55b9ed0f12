/*
 * Config model that maps an asset id to a Unity path from its transport object. ToString puts the
 * path ahead of the base text.
 */
namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
	public class GIAsset : GIConfig
	{
		public GIAsset(global::Pepe.Client.Services.Transport.Data.Game.Config.Asset.TAsset obj)
			: base(obj.Id, obj.Name)
		{
			UnityPath = obj.UnityPath;
		}

		public override GameItemType Type { get { return GameItemType.Asset; } }

		public string UnityPath { get; private set; }

		public override string ToString()
		{
			return string.Format("[GIAsset: UnityPath={0}]\n{1}", UnityPath, base.ToString());
		}

		/// <summary>
		/// Copies only the Unity path and does not call the base Copy. An argument that is not an
		/// asset changes nothing.
		/// </summary>
		public override void Copy(GIModel newItem)
		{
			var item = newItem as GIAsset;
			if (item == null)
			{
				return;
			}

			UnityPath = item.UnityPath;
		}
	}
}
