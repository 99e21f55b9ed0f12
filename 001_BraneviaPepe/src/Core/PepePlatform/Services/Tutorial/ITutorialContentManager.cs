/*
 * Static content manager that also exposes tutorial models plus content and tutorial version
 * strings.
 */
using Branevia.Pepe.Common.FileManagement;
using System;

namespace Branevia.Pepe.Core.PepePlatform.Services.Tutorial
{
	public interface ITutorialContentManager : IStaticContentManager
	{
		TutorialModelsContent Models { get; }
		String ContentVersion { get; }
		String TutorialVersion { get; }
	}
}
