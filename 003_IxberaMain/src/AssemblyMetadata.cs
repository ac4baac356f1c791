using System.Reflection;
using Ixbera.Base;

namespace Ixbera.Main
{
    public static class AssemblyMetadata
    {
        /// <summary>
        /// Evaluates to "Ixbera.Main"; Id is derived from this text, so renaming changes the id.
        /// </summary>
        public const string Name = nameof(Ixbera) + "." + nameof(Main);

        public static UniqueId Id
        {
            get;
        } = UniqueId.CreateFromText(Name);

        public static Assembly Reference
        {
            get;
        } = typeof(AssemblyMetadata).Assembly;

        public static ProductVersion Version
        {
            get;
        } = new ProductVersion(1, 1, 2722, ProductEdition.Standard, ProductStage.Stable, ProductPlatform.Windows);
    }
}
