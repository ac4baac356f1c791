/*
 * A process-wide registry, filled by LoadAssembly, that maps entity types to ids and to their
 * serialization, deserialization, construction and initialization delegates. Every type in the
 * assembly that is assignable to IEntity gets an id derived from its full name by
 * UniqueId.CreateFromText, stored in both directions. Then public static methods declared on
 * IEntity types and marked with one of the four attributes are bound to the matching delegate
 * type. The TryGet methods only read these dictionaries, so they return false for any type whose
 * assembly has not been loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Ixbera.Base.Binding;



namespace Ixbera.Base.Data.Persistence
{
	public static class TypeDatabase
	{
		/// <summary>
		/// Kept in step with IdsByType, since LoadAssembly fills both together.
		/// </summary>
		private static Dictionary<UniqueId, Type> TypesById { get; }= new Dictionary<UniqueId, Type>();

		private static Dictionary<Type, UniqueId> IdsByType { get; } = new Dictionary<Type, UniqueId>();

		private static Dictionary<Type, EntitySerializationMethod> Serializers { get; } = new Dictionary<Type, EntitySerializationMethod>();

		private static Dictionary<Type, EntityDeserializationMethod> Deserializers { get; } = new Dictionary<Type, EntityDeserializationMethod>();

		private static Dictionary<Type, EntityConstructionMethod> Factories { get; } = new Dictionary<Type, EntityConstructionMethod>();

		private static Dictionary<Type, EntityInitializationMethod> Initializers { get; } = new Dictionary<Type, EntityInitializationMethod>();



		public static bool TryGetId(Type type, out UniqueId id)
		{
			return IdsByType.TryGetValue(type, out id);
		}

		public static bool TryGetType(UniqueId id, out Type type)
		{
			return TypesById.TryGetValue(id, out type);
		}

		/// <summary>
		/// The four overloads differ only in the delegate type of the out parameter, so the
		/// declared variable type decides which dictionary is searched.
		/// </summary>
		public static bool TryGetMethod(Type type, out EntitySerializationMethod serializer)
		{
			return Serializers.TryGetValue(type, out serializer);
		}

		public static bool TryGetMethod(Type type, out EntityDeserializationMethod deserializer)
		{
			return Deserializers.TryGetValue(type, out deserializer);
		}

		public static bool TryGetMethod(Type type, out EntityConstructionMethod factory)
		{
			return Factories.TryGetValue(type, out factory);
		}

		public static bool TryGetMethod(Type type, out EntityInitializationMethod initializer)
		{
			return Initializers.TryGetValue(type, out initializer);
		}

		public static void LoadAssembly(Assembly assembly)
		{
			// typeof(IEntity).IsAssignableFrom also matches IEntity itself, derived interfaces and
			// abstract classes. These Add calls sit outside any try, so loading an assembly whose
			// types are already registered throws ArgumentException.
			foreach (Tuple<UniqueId, Type> pair in from definition in assembly.GetTypes() where typeof(IEntity).IsAssignableFrom(definition) select Tuple.Create(UniqueId.CreateFromText(definition.FullName), definition))
			{
				TypesById.Add(pair.Item1, pair.Item2);

				IdsByType.Add(pair.Item2, pair.Item1);
			}

			// DeclaredOnly limits each type to its own methods, so a marked method is registered
			// under the type that declares it and not under its subclasses.
			BindingFlags binding = BindingFlags.DeclaredOnly | BindingFlags.Static | BindingFlags.Public;

			foreach (Tuple<Type, MethodInfo> pair in from definition in assembly.GetTypes().SelectMany(type => type.GetMethods(binding), (type, method) => new { type, method }) where definition.method.IsDefined(typeof(EntitySerializationAttribute), false) select Tuple.Create(definition.type, definition.method))
			{
				if (typeof(IEntity).IsAssignableFrom(pair.Item1))
				{
					try
					{
						// CreateDelegate throws when the method's signature does not match the
						// delegate. The catch logs this, and the type then simply has no
						// serializer.
						var serializer = pair.Item2.CreateDelegate(typeof(EntitySerializationMethod)) as EntitySerializationMethod;

						// A second marked method on the same type makes Add throw inside the try,
						// so it is logged the same way and the first delegate is kept.
						Serializers.Add(pair.Item1, serializer);
					}
					catch
					{
                        Log.Failure("Unable to create delegate");
                    }
				}
			}

			foreach (Tuple<Type, MethodInfo> pair in from definition in assembly.GetTypes().SelectMany(type => type.GetMethods(binding), (type, method) => new { type, method }) where definition.method.IsDefined(typeof(EntityDeserializationAttribute), false) select Tuple.Create(definition.type, definition.method))
			{
				if (typeof(IEntity).IsAssignableFrom(pair.Item1))
				{
					try
					{
						var deserializer = pair.Item2.CreateDelegate(typeof(EntityDeserializationMethod)) as EntityDeserializationMethod;

						Deserializers.Add(pair.Item1, deserializer);
					}
					catch
					{
                        Log.Failure("Unable to create delegate");
                    }
				}
			}

			foreach (Tuple<Type, MethodInfo> pair in from definition in assembly.GetTypes().SelectMany(type => type.GetMethods(binding), (type, method) => new { type, method }) where definition.method.IsDefined(typeof(EntityConstructionAttribute), false) select Tuple.Create(definition.type, definition.method))
			{
				if (typeof(IEntity).IsAssignableFrom(pair.Item1))
				{
					try
					{
						var factory = pair.Item2.CreateDelegate(typeof(EntityConstructionMethod)) as EntityConstructionMethod;

						Factories.Add(pair.Item1, factory);
					}
					catch
					{
                        Log.Failure("Unable to create delegate");
                    }
				}
			}

			foreach (Tuple<Type, MethodInfo> pair in from definition in assembly.GetTypes().SelectMany(type => type.GetMethods(binding), (type, method) => new { type, method }) where definition.method.IsDefined(typeof(EntityInitializationAttribute), false) select Tuple.Create(definition.type, definition.method))
			{
				if (typeof(IEntity).IsAssignableFrom(pair.Item1))
				{
					try
					{
						var initializer = pair.Item2.CreateDelegate(typeof(EntityInitializationMethod)) as EntityInitializationMethod;

						Initializers.Add(pair.Item1, initializer);
					}
					catch
					{
                        Log.Failure("Unable to create delegate");
                    }
				}
			}
		}
	}
}
