/*
 * Starts an asynchronous domain pick: the coroutine waits for the selector's interaction to
 * finish, then stores the first picked entity as this instance's domain.
 */
using System.Collections;
using System.Linq;
using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using Ixbera.Main.Analysis;

namespace Ixbera.Main.Design
{
	public sealed partial class LegacyInstance
	{
		// Public methods

		public void SelectDomain()
		{
			Coroutine.Run(SelectDomainCoroutine, nameof(SelectDomainCoroutine));
		}

		// Private methods

		private IEnumerator SelectDomainCoroutine(ICoroutineExecution execution)
		{
			if (DomainSelector != null)
			{
				// Run default interaction
				yield return DomainSelector.Begin();
				// Update entity values
				if (DomainSelector.Entities != null && DomainSelector.Entities.Count() > 0)
				{
					// Only the first pick counts; a picked entity that isn't an IDomain makes the
					// cast yield null, which clears Domain.
					IEntity entity = DomainSelector.Entities.First();
					this.Domain = entity as IDomain;
				}
			}
		}
	}
}
