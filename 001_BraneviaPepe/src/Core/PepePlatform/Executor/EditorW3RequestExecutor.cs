/*
 * Adds nothing to WWWRequestExecutor, so it behaves exactly like its base.
 */
using Pepe.Client.Services.Common.Executor;
using Pepe.Client.Services.Common.Model;
using UnityEngine;

namespace Branevia.Pepe.Core.PepePlatform.Executor
{
    public class EditorW3RequestExecutor : WWWRequestExecutor
    {

    }
}
