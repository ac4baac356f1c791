// Ixbera.Base has classes of the same names; in this assembly these names mean the Main application
// and the native-backed binding wrappers.
global using Application = Ixbera.Main.Application;
global using Entity = Ixbera.Interop.Common.Binding.Entity;
global using EntityList = Ixbera.Interop.Common.Binding.EntityList;
global using PropertyAlignedBox = Ixbera.Interop.Common.Binding.PropertyAlignedBox;
global using PropertyColor = Ixbera.Interop.Common.Binding.PropertyColor;
global using PropertyEntity = Ixbera.Interop.Common.Binding.PropertyEntity;
global using PropertyEnumeration = Ixbera.Interop.Common.Binding.PropertyEnumeration;
global using PropertyInteger = Ixbera.Interop.Common.Binding.PropertyInteger;
global using PropertyLogical = Ixbera.Interop.Common.Binding.PropertyLogical;
global using PropertyNatural = Ixbera.Interop.Common.Binding.PropertyNatural;
global using PropertyQuaternion = Ixbera.Interop.Common.Binding.PropertyQuaternion;
global using PropertyReal = Ixbera.Interop.Common.Binding.PropertyReal;
global using PropertyReal2 = Ixbera.Interop.Common.Binding.PropertyReal2;
global using PropertyReal3 = Ixbera.Interop.Common.Binding.PropertyReal3;
global using PropertyReal4 = Ixbera.Interop.Common.Binding.PropertyReal4;
global using PropertyReal4x4 = Ixbera.Interop.Common.Binding.PropertyReal4x4;
global using PropertyString = Ixbera.Interop.Common.Binding.PropertyString;
global using PropertyUniqueId = Ixbera.Interop.Common.Binding.PropertyUniqueId;
