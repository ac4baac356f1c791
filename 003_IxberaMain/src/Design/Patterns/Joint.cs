/*
 * Models a joint pattern on a vertex where two to four profiles meet, holding one shape choice. It
 * follows the same life cycle as the other links. Runtime creation goes through Create(workspace,
 * data, vertex), and loading goes through the construction, deserialization and initialization
 * hooks. A shape change marks the joint as modified. GetOffset and UpdateBuilder both act only
 * when the vertex has two to four interface profiles, and UpdateBuilder loads those profiles into
 * the kernel's four fixed builder slots.
 */
using System;
using System.Linq;

using Ixbera.Base;
using Ixbera.Base.Data;
using Ixbera.Base.Binding;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Math;
using Ixbera.Main.Binding;

namespace Ixbera.Main.Design.Patterns
{
	public class Joint : Link
	{
		private IJointBuilder Builder
		{
			get
			{
				return ((IProperty<IEntity>)BuilderProperty).Value as IJointBuilder;
			}
			set
			{
				((IProperty<IEntity>)BuilderProperty).Value = (IEntity)value;
			}
		}

		public JointShape Shape
		{
			get
			{
				return (JointShape)ShapeProperty.Value;
			}
			set
			{
				ShapeProperty.Value = (ulong)value;
			}
		}

		public IPropertyEnumeration ShapeProperty
		{
			get;
		}

		public static InteractiveIcon Icon
		{
			get;
		} = new Ixbera.Main.Binding.RenderIcon("DesignJoint");

		public override Link Clone(ProjectWorkspace workspace, ProjectData data, Vertex vertex)
		{
			// The target vertex's existing link is destroyed first so that the new joint is its
			// only link, and the shape is copied after Create has applied the defaults.
			vertex.AutoAssign = false;
			vertex.Link?.Destroy();
			Joint result = Joint.Create(workspace, data, vertex);
			Joint.CopyProperties(this, result);
			return result;
		}

		/// <summary>
		/// Returns 0 with no open project or with a profile count outside 2 to 4. Two profiles
		/// whose tangents have a cross product near zero (within 1e-6) give 1. Otherwise the result
		/// is the largest profile diameter; for example, diameters 10 and 25 meeting at an angle
		/// give 25. If every diameter is near zero it throws. The ifac argument is not consulted.
		/// </summary>
		public override double GetOffset(Profile ifac)
		{
			Project currentData = Application.Instance.ProjectManager.CurrentData;
			if (currentData == null)
			{
				return 0.0;
			}
			Profile[] profiles = currentData.Data.FindInterfaces(this).ToArray();
			if (profiles.Length < 2 || profiles.Length > 4)
			{
				return 0.0;
			}
			double diameter = 0.0;
			foreach (Profile item in profiles)
			{
				diameter = Function.Max(diameter, item.Data.Diameter);
			}
			if (profiles.Length == 2 && Function.IsApproxZero(Function.ProductCross(profiles[0].Data.Tangent, profiles[1].Data.Tangent), 1E-06))
			{
				return 1.0;
			}
			if (!Function.IsApproxZero(diameter, 1E-06))
			{
				return 1.0 * diameter;
			}
			throw new ArgumentException();
		}

		protected override void OnInitialize(IReadOnlyEntityList dependencies)
		{
			base.OnInitialize(dependencies);
			SubscribeEvents();
		}

		protected override void OnDestroy()
		{
			UnsubscribeEvents();
			base.OnDestroy();
		}

		protected override void UpdateBuilder()
		{
			base.UpdateBuilder();
			Project currentData = Application.Instance.ProjectManager.CurrentData;
			if (currentData != null)
			{
				// All four slots are cleared so that a smaller or out-of-range profile count
				// leaves no old profile from a previous build.
				Builder.Profile0 = null;
				Builder.Profile1 = null;
				Builder.Profile2 = null;
				Builder.Profile3 = null;
				Profile[] profiles = currentData.Data.FindInterfaces(this).ToArray();
				if (profiles.Length >= 2 && profiles.Length <= 4)
				{
					// Index i fills slot Profile{i}, and ProfilesSize tells the builder how many
					// slots are valid.
					for (int index = 0; index < profiles.Length; index++)
					{
						if (index == 0)
						{
							Builder.Profile0 = profiles[index].Data;
						}
						if (index == 1)
						{
							Builder.Profile1 = profiles[index].Data;
						}
						if (index == 2)
						{
							Builder.Profile2 = profiles[index].Data;
						}
						if (index == 3)
						{
							Builder.Profile3 = profiles[index].Data;
						}
					}
					Builder.ProfilesSize = profiles.Length;
					Builder.Position = Vertex.Position;
					Builder.Shape = Shape;
					Builder.FilletIncrement = FilletIncrement;
				}
			}
		}

		private void SubscribeEvents()
		{
			ShapeProperty.ValueChanged += HandlePropertyChanged;
		}

		private void UnsubscribeEvents()
		{
			ShapeProperty.ValueChanged -= HandlePropertyChanged;
		}

		private void HandlePropertyChanged(object sender, EventArgs e)
		{
			Modified = true;
		}

		/// <summary>
		/// Only the shape is joint-specific; everything else comes from Create.
		/// </summary>
		public static void CopyProperties(Joint source, Joint target)
		{
			target.Shape = source.Shape;
		}

		[EntityConstruction]
		public static void Create(IEntityConstructionContext context, out IEntity entity)
		{
			IJointBuilder jointBuilder = Application.Instance.ModelingKernel.CreateJointBuilder();
			// Other entity types get null; the builder is created either way.
			entity = ((context.EntityType == typeof(Joint)) ? new Joint(context.EntityId, (IPatternBuilder)jointBuilder) : null);
		}

		[EntityDeserialization]
		public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
		{
			// Link data comes first, matching the write order in Serialize.
			Link.Deserialize(context, entity);
			Joint joint = entity as Joint;
			if (joint != null)
			{
				context.Deserialize(joint.ShapeProperty);
			}
		}

		[EntityInitialization]
		public static void Initialize(IEntityInitializationContext context, IEntity entity)
		{
			Joint joint = entity as Joint;
			if (joint != null)
			{
				// The single-entry environment holding the workspace matches the one built in
				// Create.
				context.Environment.TryFind<ProjectWorkspace>(out ProjectWorkspace workspace);
				EntityList entityList = new EntityList();
				((ListViewModel<IEntity>)entityList).Add((IEntity)workspace);
				EntityList environment = entityList;
				joint.Initialize((IReadOnlyEntityList)environment);
			}
		}

		[EntitySerialization]
		public static void Serialize(IEntitySerializationContext context, IEntity entity)
		{
			Link.Serialize(context, entity);
			Joint joint = entity as Joint;
			if (joint != null)
			{
				context.Serialize(joint.ShapeProperty);
			}
		}

		public static Joint Create(ProjectWorkspace workspace, ProjectData data, Vertex vertex)
		{
			// Domain and Vertex must be set before Initialize, because Link binds its position to
			// the vertex during initialization; the joint is attached to the data afterwards.
			Joint joint = new Joint((IPatternBuilder)Application.Instance.ModelingKernel.CreateJointBuilder());
			joint.Domain = data.DefaultCastingDomain;
			joint.Vertex = vertex;
			EntityList entityList = new EntityList();
			((ListViewModel<IEntity>)entityList).Add((IEntity)workspace);
			EntityList environment = entityList;
			joint.Initialize((IReadOnlyEntityList)environment);
			data.Attach(joint);
			return joint;
		}

		private Joint(IPatternBuilder builder)
			: this(UniqueId.CreateFromPRNG(), builder)
		{
		}

		private Joint(UniqueId id, IPatternBuilder builder)
			: base(id, builder)
		{
			Glyph = GlyphType.DesignLinkJoint;
			// The shape defaults to enumeration value 1, whereas Funnel starts at 0.
			PropertyEnumeration shapeProperty = new PropertyEnumeration
			{
				Caption = "Shape",
				Type = typeof(JointShape)
			};
			((Property<ulong>)shapeProperty).Value = 1uL;
			ShapeProperty = shapeProperty;
			AddFeature((IFeature)shapeProperty, -1);
		}
	}
}
