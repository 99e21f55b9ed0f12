/*
 * Config model that carries only the maximum alliance size from its transport object. It derives
 * from the plain model rather than the base item, so it has no level or asset map.
 */
namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
	[System.Serializable]
	public class GIAllianceConfig : GIModel
	{
		public GIAllianceConfig()
			: base(string.Empty, string.Empty)
		{
		}

		public GIAllianceConfig(global::Pepe.Client.Services.Transport.Data.Game.Config.Alliance.TAllianceConfig obj)
			: base(obj.Id, obj.Name)
		{
			MaxAllianceSize = obj.MaxAllianceSize;
		}

		public override GameItemType Type
		{
			get { return GameItemType.AllianceConfig; }
		}

		public int MaxAllianceSize { get; private set; }

		/// <summary>
		/// This override copies only MaxAllianceSize and does not call the base Copy. An argument
		/// of another type changes nothing.
		/// </summary>
		public override void Copy(GIModel newItem)
		{
			var item = newItem as GIAllianceConfig;
			if (item == null)
			{
				return;
			}

			MaxAllianceSize = item.MaxAllianceSize;
		}
	}
}
