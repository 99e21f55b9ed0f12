/*
 * Declares the message types that carry game content catalogs: characters, per-character
 * attributes, skills, props and visual effects.
 */
using Branevia.Pepe.Battle.Skills;
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.Prank.Setup;
using Branevia.Pepe.Common.CharacterBuild.Data;
using Branevia.Pepe.Core.PepePlatform.Facade;

namespace Branevia.Pepe.Core.PepePlatform.Events {
    public class CharacterListEvent {
	public IEnumerable<CharacterImpl> Characters;
    }

    public class CharacterAttributesListEvent {
	/// <summary>
	/// This dictionary starts out empty, while the other payloads in this file start null.
	/// </summary>
	public Dictionary<string, CharacterAttributes> Attributes = new Dictionary<string, CharacterAttributes>();
    }

    public class SkillListEvent {
	public IEnumerable<SkillImpl> Skills;
    }

    public class PropListEvent {
	public IEnumerable<PropImpl> Props;
    }

    public class VfxListEvent {
	public IEnumerable<VfxImpl> Vfx;
    }
}
