using System.Drawing.Design;
using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Base.Data;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Math;
using Ixbera.Main.Data;
using Ixbera.Base.Text;

namespace Ixbera.Main.Analysis
{
}
