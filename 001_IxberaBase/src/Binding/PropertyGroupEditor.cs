/*
 * Builds an entity whose features are proxies for the settings several entities have in common.
 * The first entity's features are walked in order. A property or command becomes one group when
 * its factory key and caption also match an editable, mutable property or an enabled command in
 * every entity, and each group gets a fresh proxy from the Factories table. The proxies are then
 * added to Features, property proxies before command proxies, and OnDestroy tears the groups down
 * before clearing the lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixbera.Base.Binding
{
    /// <summary>Groups together multiple entities of the same type into a unitary representation of the group.</summary>
    public class PropertyGroupEditor : Entity
    {
        private delegate IFeature Factory();

        #region Private Properties

        /// <summary>
        /// Maps each supported feature interface to a constructor for its proxy; a feature whose
        /// runtime type is assignable to none of these keys is never grouped.
        /// </summary>
        private static readonly Dictionary<Type, Factory> Factories = new Dictionary<Type, Factory>()
        {
            { typeof(ICommand          ), () => new Command()           },
            { typeof(IPropertyAlignedBox),    () => new PropertyAlignedBox()},
            { typeof(IPropertyColor    ), () => new PropertyColor()     },
            { typeof(IPropertyEntity   ), () => new PropertyEntity()    },
            { typeof(IPropertyEnumeration     ), () => new PropertyEnumeration()          },
            { typeof(IPropertyInteger  ), () => new PropertyInteger()   },
            { typeof(IPropertyInteger2 ), () => new PropertyInteger2()  },
            { typeof(IPropertyInteger2x2), () => new PropertyInteger2x2()},
            { typeof(IPropertyInteger3 ), () => new PropertyInteger3()  },
            { typeof(IPropertyInteger3x3), () => new PropertyInteger3x3()},
            { typeof(IPropertyInteger4 ), () => new PropertyInteger4()  },
            { typeof(IPropertyInteger4x4), () => new PropertyInteger4x4()},
            { typeof(IPropertyLogical          ), () => new PropertyLogical()                },
            { typeof(IPropertyNatural  ), () => new PropertyNatural()   },
            { typeof(IPropertyNatural2 ), () => new PropertyNatural2()  },
            { typeof(IPropertyNatural2x2), () => new PropertyNatural2x2()},
            { typeof(IPropertyNatural3 ), () => new PropertyNatural3()  },
            { typeof(IPropertyNatural3x3), () => new PropertyNatural3x3()},
            { typeof(IPropertyNatural4 ), () => new PropertyNatural4()  },
            { typeof(IPropertyNatural4x4), () => new PropertyNatural4x4()},
            { typeof(IPropertyQuaternion), () => new PropertyQuaternion()},
            { typeof(IPropertyReal     ), () => new PropertyReal()      },
            { typeof(IPropertyReal2    ), () => new PropertyReal2()     },
            { typeof(IPropertyReal2x2  ), () => new PropertyReal2x2()   },
            { typeof(IPropertyReal3    ), () => new PropertyReal3()     },
            { typeof(IPropertyReal3x3  ), () => new PropertyReal3x3()   },
            { typeof(IPropertyReal4    ), () => new PropertyReal4()     },
            { typeof(IPropertyReal4x4  ), () => new PropertyReal4x4()   },
            { typeof(IPropertyShortId  ), () => new PropertyShortId()   },
            { typeof(IPropertyString   ), () => new PropertyString()    },
            { typeof(IPropertyUniqueId ), () => new PropertyUniqueId()  },
        };

        /// <summary>
        /// Copy of the constructor argument; its first element decides which features are
        /// considered.
        /// </summary>
        private List<IEntity> Entities { get; }

        private List<PropertyGroup> PropertyGroups { get; }

        private List<CommandGroup> CommandGroups { get; }

        #endregion

        protected override void OnDestroy()
        {
            // Each group's Destroy runs before the lists are cleared, since only the lists reach
            // the groups; PropertyGroup.Destroy detaches its proxy's handlers.
            foreach (var group in PropertyGroups)
            {
                group.Destroy();
            }

            foreach (var group in CommandGroups)
            {
                group.Destroy();
            }

            this.PropertyGroups.Clear();
            this.CommandGroups.Clear();
            this.Entities.Clear();
            this.Features.Clear();

            base.OnDestroy();
        }

        #region Private Methods

        private void InitializeGroups()
        {
            // Features come from the first entity only, so a setting missing there is not offered
            // even if every other entity has it.
            foreach (var feature in this.Entities.First().Features)
            {
                if (feature is IProperty property)
                {
                    // The group search also covers the first entity, so a property there that is
                    // not Editable and Mutable, with no other match of the same caption, is
                    // skipped.
                    if (TryFindFeatureKey(property, out var type)
                    && TryFindPropertyGroup(this.Entities, type, property.Caption, out var grouped))
                    {
                        // The proxy is created new for each group and takes the caption of the
                        // first entity's feature.
                        var proxy   = CreateProxy(type) as IProperty;
                        proxy.Caption = property.Caption;

                        this.PropertyGroups.Add(new PropertyGroup(proxy, grouped));
                    }
                }

                if (feature is ICommand command)
                {
                    if (TryFindFeatureKey(command, out var type)
                    && TryFindCommandGroup(this.Entities, type, command.Caption, out var grouped))
                    {
                        var proxy   = CreateProxy(type) as ICommand;
                        proxy.Caption = command.Caption;

                        this.CommandGroups.Add(new CommandGroup(proxy, grouped));
                    }
                }
            }

            foreach (var grouped in this.PropertyGroups)
            {
                // Each proxy came from CreateProxy, which returns an IFeature, so these casts do
                // not yield null.
                this.Features.Add(grouped.Proxy as IFeature);
            }

            foreach (var grouped in this.CommandGroups)
            {
                this.Features.Add(grouped.Proxy as IFeature);
            }
        }
        #endregion

        #region Static Methods

        private static IFeature CreateProxy(Type key)
        {
            // Not reached from InitializeGroups, whose keys all come from Factories.Keys.
            if (Factories.TryGetValue(key, out var factory) == false)
            {
                 throw new Exception("Unable to find a suitable factory for the given key.");
            }

            return factory();
        }

        private static bool TryFindPropertyGroup(IList<IEntity> entities, Type key, String name, out IProperty[] group)
        {
            // Slot i holds the match from entity i, in the same order as entities. Example: with
            // three entities where the second has no match, the search stops there, group becomes
            // null and no group is formed.
            group = new IProperty[entities.Count];

            for (int i = 0; i < entities.Count; i++)
            {
                if (TryFindFeature(entities[i], key, name, out var found))
                {
                    group[i] = found as IProperty;
                }
                else
                {
                    group = null;
                    return false;
                }
            }
            
            return true;
        }

        private static bool TryFindCommandGroup(IList<IEntity> entities, Type key, String name, out ICommand[] group)
        {
            group = new ICommand[entities.Count];

            for (int i = 0; i < entities.Count; i++)
            {
                if (TryFindFeature(entities[i], key, name, out var found))
                {
                    group[i] = found as ICommand;
                }
                else
                {
                    group = null;
                    return false;
                }
            }
            
            return true;
        }

        private static bool TryFindFeature(IEntity entity, Type featureKey, String featureName, out IFeature feature)
        {
            foreach (var value in entity.Features)
            {
                if (value is IProperty property)
                {
                    // A match needs an assignable type and an equal caption; properties must also
                    // be Editable and Mutable, and commands Enabled. When several features share a
                    // caption, the first in Features order wins.
                    if (featureKey.IsAssignableFrom(property.GetType())
                    &&  property.Caption == featureName
                    &&  property.Editable
                    &&  property.Mutable)
                    {
                        feature = property;
                        return true;
                    }
                }
                else if (value is ICommand command)
                {
                    if (featureKey.IsAssignableFrom(command.GetType())
                    &&  command.Caption  == featureName
                    &&  command.Enabled)
                    {
                        feature = command;
                        return true;
                    }
                }
            }

            feature = null;
            return false;
        }

        private static bool TryFindFeatureKey(IFeature feature, out Type featureKey)
        {
            // Returns the first assignable key in the Dictionary's key enumeration order.
            foreach (var key in Factories.Keys)
            {
                if (key.IsAssignableFrom(feature.GetType()))
                {
                    featureKey = key;
                    return true;
                }
            }

            featureKey = null;
            return false;
        }

        #endregion


        public PropertyGroupEditor(IEnumerable<IEntity> entities)
            : base(UniqueId.CreateFromPRNG())
        {
            // InitializeGroups calls First on the list, so an empty collection is refused here;
            // entities is enumerated twice, once by Count and once by the copy.
            if (entities.Count() < 1) throw new ArgumentException("Collection may not be empty.", nameof(entities));
            // The lists must exist before InitializeGroups, which reads Entities and adds to both
            // group lists.
            this.Entities       = new List<IEntity>(entities);
            this.PropertyGroups = new List<PropertyGroup>();
            this.CommandGroups  = new List<CommandGroup>();

            InitializeGroups();
        }
    }
}
