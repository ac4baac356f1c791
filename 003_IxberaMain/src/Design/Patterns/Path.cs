/*
 * Abstract base for patterns lying on a graph edge between two profiles. It stores the edge and
 * read-only head and tail profile references as entity properties. It mirrors the builder's
 * message into the edge label. When drawn as a dummy it uses a capsule gizmo and collider of
 * radius 5 between the edge's end vertices. UpdateOrigin moves the path's position to the midpoint
 * of its two end links, and subclasses supply Clone and GetTangent.
 */
using System;
using System.Linq;

using Ixbera.Base;
using Ixbera.Base.Data;
using Ixbera.Base.Binding;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Math;
using Ixbera.Base.Physics;
using Ixbera.Base.Text;
using Ixbera.Main.Data;

namespace Ixbera.Main.Design.Patterns
{
	public abstract class Path : Pattern
	{
		public Edge Edge
		{
			get
			{
				return ((Property<IEntity>)EdgeProperty).Value as Edge;
			}
			protected set
			{
				((Property<IEntity>)EdgeProperty).Value = value;
			}
		}

		public Profile HeadProfile
		{
			get
			{
				return ((Property<IEntity>)HeadProfileProperty).Value as Profile;
			}
			set
			{
				((Property<IEntity>)HeadProfileProperty).Value = value;
			}
		}

		public Profile TailProfile
		{
			get
			{
				return ((Property<IEntity>)TailProfileProperty).Value as Profile;
			}
			set
			{
				((Property<IEntity>)TailProfileProperty).Value = value;
			}
		}

		public PropertyEntity EdgeProperty
		{
			get;
		}

		public PropertyEntity HeadProfileProperty
		{
			get;
		}

		public PropertyEntity TailProfileProperty
		{
			get;
		}

		public abstract Path Clone(ProjectWorkspace workspace, ProjectData data, Edge edge);

		public abstract Real3 GetTangent(Profile ifac);

		/// <summary>
		/// Needs exactly two interface profiles or it throws; with no open project it does nothing.
		/// For example, links at (0,0,0) and (10,4,0) give (5,2,0).
		/// </summary>
		public void UpdateOrigin()
		{
			Project currentData = Application.Instance.ProjectManager.CurrentData;
			if (currentData != null)
			{
				Profile[] profiles = currentData.Data.FindInterfaces(this).ToArray();
				if (profiles.Length != 2)
				{
					throw new Exception();
				}
				Position = (profiles[0].Link.Position + profiles[1].Link.Position) / 2.0;
			}
		}

		protected override void OnInitialize(IReadOnlyEntityList dependencies)
		{
			base.OnInitialize(dependencies);
			SubscribeEvents();
		}

		protected override void OnDestroy()
		{
			UnsubscribeEvents();
			// The edge's back reference and the profile references are cleared before base
			// destruction, so Edge must still be set at this point.
			Edge.Path = null;
			Edge = null;
			HeadProfile = null;
			TailProfile = null;
			base.OnDestroy();
		}

		protected override void UpdateBuilder()
		{
			base.UpdateBuilder();
			// The kernel model and sketch are named "{pattern name} on {edge name}".
			string text = string.Format("{0} on {1}", base.Name, ((ViewModel)Edge).Name);
			Builder.Model.Name = text;
			Builder.Sketch.Name = text;
		}

		protected override void BuildDummy()
		{
			base.BuildDummy();
			if (Dummy.Mesh != null)
			{
				// The capsule runs from the head vertex to the tail vertex with radius 5, and the
				// collider below uses the same sizes.
				MeshBuilder.CreateCapsuleGizmo(Dummy.Mesh, Real3.PositiveX3, Edge.Head.Position, Edge.Tail.Position, 5.0, 32uL);
			}
		}

		protected override void UpdateColliderMesh(bool dummy)
		{
			base.UpdateColliderMesh(dummy);
			if (dummy)
			{
				Sketch.Collider = new ColliderCapsule
				{
					HeadPosition = Edge.Head.Position,
					TailPosition = Edge.Tail.Position,
					HeadRadius = 5.0,
					TailRadius = 5.0
				};
			}
		}

		private void SubscribeEvents()
		{
			Builder.MessageProperty.ValueChanged += HandleBuilderMessageChanged;
		}

		private void UnsubscribeEvents()
		{
			Builder.MessageProperty.ValueChanged -= HandleBuilderMessageChanged;
		}

		/// <summary>
		/// Same colouring rules as Link, except the message goes to the edge label; a null message
		/// clears the text only.
		/// </summary>
		private void HandleBuilderMessageChanged(object sender, ValueChangedArgs<IEntity> e)
		{
			IMessage message = Builder.Message;
			if (message != null)
			{
				Edge.Label.Text = message.Text;
				if (message.Category == MessageCategory.Warning)
				{
					Edge.Label.Foreground = Color.Orange;
				}
				else if (message.Category == MessageCategory.Failure)
				{
					Edge.Label.Foreground = Color.Red;
				}
				else
				{
					Edge.Label.Foreground = Color.Black;
				}
			}
			else
			{
				Edge.Label.Text = string.Empty;
			}
		}

		[EntityDeserialization]
		public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
		{
			Subdomain.Deserialize(context, entity);
			Path path = entity as Path;
			if (path != null)
			{
				context.Deserialize((IPropertyEntity)path.EdgeProperty);
				// Head and tail profiles are read only when the manifest build is at least 2567;
				// otherwise they stay at whatever the constructor left.
				if (context.Manifest.Version.Build >= 2567)
				{
					context.Deserialize((IPropertyEntity)path.HeadProfileProperty);
					context.Deserialize((IPropertyEntity)path.TailProfileProperty);
				}
			}
		}

		[EntitySerialization]
		public static void Serialize(IEntitySerializationContext context, IEntity entity)
		{
			Subdomain.Serialize(context, entity);
			Path path = entity as Path;
			if (path != null)
			{
				// All three references are always written, regardless of the build check in
				// Deserialize.
				context.Serialize((IPropertyEntity)path.EdgeProperty);
				context.Serialize((IPropertyEntity)path.HeadProfileProperty);
				context.Serialize((IPropertyEntity)path.TailProfileProperty);
			}
		}

		public Path(UniqueId id, IPatternBuilder builder)
			: base(id, builder)
		{
			PropertyEntity edgeProperty = new PropertyEntity
			{
				Caption = Format.Caption("Edge"),
				Type = typeof(Edge),
				Presentation = EntityPresenter.Link
			};
			EdgeProperty = edgeProperty;
			AddFeature((IFeature)edgeProperty, -1);
			// Head and tail profiles are shown but made non-editable.
			PropertyEntity headProfileProperty = new PropertyEntity
			{
				Caption = Format.Caption("HeadProfile"),
				Type = typeof(Profile)
			};
			((Property<IEntity>)headProfileProperty).Editable = false;
			HeadProfileProperty = headProfileProperty;
			AddFeature((IFeature)headProfileProperty, -1);
			PropertyEntity tailProfileProperty = new PropertyEntity
			{
				Caption = Format.Caption("TailProfile"),
				Type = typeof(Profile)
			};
			((Property<IEntity>)tailProfileProperty).Editable = false;
			TailProfileProperty = tailProfileProperty;
			AddFeature((IFeature)tailProfileProperty, -1);
		}
	}
}
