/*
 * Stores a constraint's type name and serialized settings, and builds the constraint lazily. Init
 * resolves the type by name, creates it with its parameterless constructor and passes Data to
 * SetData. GetConstraint and IsSatisfied call Init on first use.
 */
using System;
using JetBrains.Annotations;

namespace Branevia.Pepe.Business.Gameplay.TutorialV2.Recovery.Requirements
{
	[Serializable]
	public class StepRequirement
	{
		public string                   FullClassName;
		public string                   Data;

		/// <summary>
		/// Not serialized, so only FullClassName and Data persist. The instance is rebuilt on
		/// demand.
		/// </summary>
		[NonSerialized]
		private BaseRequirementConstraint _constraint;
		
		public StepRequirement() {}

		public void Init()
		{
			if (!HasData())
			{
				return;
			}

			Type requirementClass = Type.GetType(FullClassName);

			_constraint = (BaseRequirementConstraint) Activator.CreateInstance(requirementClass);
			_constraint.SetData(Data);
		}

		private bool HasData()
		{
			return !string.IsNullOrEmpty(FullClassName) && !string.IsNullOrEmpty(Data);
		}
		
		public BaseRequirementConstraint GetConstraint()
		{
			if (_constraint == null && HasData())
			{
				Init();
			}
			
			return _constraint;
		}

		public bool IsSatisfied()
		{
			if (_constraint == null && HasData())
			{
				Init();
			}

			// A requirement without a type name or without data has no constraint and counts as
			// satisfied.
			return _constraint == null || _constraint.IsSatisfied();
		}
	}
}
