using System.Drawing.Design;
using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Base.Data;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Math;
using Ixbera.Main.Data;
using Ixbera.Main.Rendering;
using Ixbera.Main.Imaging;
using Ixbera.Base.Text;
using Ixbera.Main.Settings;

namespace Ixbera.Main.Analysis
{
}
