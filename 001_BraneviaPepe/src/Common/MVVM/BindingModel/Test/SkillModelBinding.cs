/*
 * Minimal observable test model whose only bindable member, Name, notifies observers whenever it
 * is set.
 */
using Branevia.Pepe.Common.MVVM.Attributes;

namespace Branevia.Pepe.Common.MVVM.BindingModel.Test
{
    [BindingModel]
    public class SkillModelBinding : BaseModelBinding
    {
        private string _name;

        public string Name
        {
            get { return _name; }
            set { _name = value; NotifyChanges(); }
        }
    }

}
