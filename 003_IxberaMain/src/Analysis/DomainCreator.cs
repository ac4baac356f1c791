/*
 * Creates a new domain from the current project's data, opens the entity dialog for it and stores
 * it as the created Entity. The routine yields nothing, so the coroutine ends in its first step.
 */
using System.Collections;
using System.Collections.Generic;

using Ixbera.Base;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using Ixbera.Base.Binding;
using Ixbera.Base.Async;

using Ixbera.Main.Data;
using Ixbera.Main.Binding;

namespace Ixbera.Main.Analysis
{
	public class DomainCreator : EntityCreator
	{
		public override IEntity Entity { get; protected set; }



		public override IEnumerator ConstructionRoutine(ICoroutineExecution execution)
		{
			var app = Application.Instance;
			var user = app.UserInterface;
			var project = app.ProjectManager.CurrentData;

			var domain = app.ComputationModule.CreateDomain(project.Data);

			user.ShowEntityDialog(domain);

			Entity = domain;

			yield break;
		}
	}
}
