/*
 * Abstract base for patterns anchored to one vertex. It stores that vertex in an entity property,
 * binds its own position to the vertex position, and flags neighbouring profiles and paths as
 * modified when it is initialized, modified or moved. It also copies the builder's message into
 * the vertex label. When drawn as a dummy it uses a sphere gizmo and collider of radius 5 at the
 * vertex. Subclasses supply Clone and GetOffset.
 */
using System;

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
	public abstract class Link : Pattern
	{
		public Vertex Vertex
		{
			get
			{
				return ((Property<IEntity>)VertexProperty).Value as Vertex;
			}
			protected set
			{
				((Property<IEntity>)VertexProperty).Value = value;
			}
		}

		public PropertyEntity VertexProperty
		{
			get;
		}

		public abstract Link Clone(ProjectWorkspace workspace, ProjectData data, Vertex vertex);

		public abstract double GetOffset(Profile ifac);

		protected override void OnInitialize(IReadOnlyEntityList dependencies)
		{
			base.OnInitialize(dependencies);
			SubscribeEvents();
			// Profiles are invalidated once the link exists and is subscribed, so that profiles
			// touching this vertex are rebuilt with it.
			InvalidateProfiles();
		}

		protected override void OnDestroy()
		{
			UnsubscribeEvents();
			// The vertex's back reference is cleared before this link's own reference, so Vertex
			// must still be set when destroy runs.
			Vertex.Link = null;
			Vertex = null;
			base.OnDestroy();
		}

		protected override void UpdateBuilder()
		{
			base.UpdateBuilder();
			// The kernel model and sketch are named "{pattern name} on {vertex name}".
			string text = string.Format("{0} on {1}", base.Name, ((ViewModel)Vertex).Name);
			Builder.Model.Name = text;
			Builder.Sketch.Name = text;
		}

		protected override void BuildDummy()
		{
			base.BuildDummy();
			if (Dummy.Mesh != null)
			{
				MeshBuilder.CreateSphereGizmo(Dummy.Mesh, Real3.PositiveX3, Vertex.Position, 5.0, 32uL);
			}
		}

		protected override void UpdateColliderMesh(bool dummy)
		{
			base.UpdateColliderMesh(dummy);
			if (dummy)
			{
				Sketch.Collider = new ColliderSphere
				{
					Center = Vertex.Position,
					Radius = 5.0
				};
			}
		}

		private void SubscribeEvents()
		{
			// Binding Position to the vertex position makes vertex moves raise PositionProperty
			// changes, and these then invalidate profiles through HandleOriginValueChanged.
			PositionProperty.Source = Vertex.PositionProperty;
			ModifiedProperty.ValueChanged += HandleModifiedValueChanged;
			PositionProperty.ValueChanged += HandleOriginValueChanged;
			Builder.MessageProperty.ValueChanged += HandleBuilderMessageChanged;
		}

		private void UnsubscribeEvents()
		{
			PositionProperty.Source = null;
			ModifiedProperty.ValueChanged -= HandleModifiedValueChanged;
			PositionProperty.ValueChanged -= HandleOriginValueChanged;
			Builder.MessageProperty.ValueChanged -= HandleBuilderMessageChanged;
		}

		/// <summary>
		/// Works two levels deep: each profile at this link, and then every profile on that
		/// profile's path.
		/// </summary>
		private void InvalidateProfiles()
		{
			Project currentData = Application.Instance.ProjectManager.CurrentData;
			if (currentData != null)
			{
				foreach (Profile item in currentData.Data.FindInterfaces(this))
				{
					item.Modified = true;
					foreach (Profile item2 in currentData.Data.FindInterfaces(item.Path))
					{
						item2.Modified = true;
					}
				}
			}
		}

		/// <summary>
		/// Narrower than InvalidateProfiles, since it flags only the adjacent profiles and their
		/// paths themselves.
		/// </summary>
		private void HandleModifiedValueChanged(object sender, ValueChangedArgs<Logical> e)
		{
			Project currentData = Application.Instance.ProjectManager.CurrentData;
			if (currentData != null)
			{
				foreach (Profile item in currentData.Data.FindInterfaces(this))
				{
					item.Modified = true;
					item.Path.Modified = true;
				}
			}
		}

		private void HandleOriginValueChanged(object sender, ValueChangedArgs<Real3> e)
		{
			InvalidateProfiles();
		}

		/// <summary>
		/// Warning shows orange, Failure red and other categories black; a null message clears the
		/// text but leaves the colour unchanged.
		/// </summary>
		private void HandleBuilderMessageChanged(object sender, ValueChangedArgs<IEntity> e)
		{
			IMessage message = Builder.Message;
			if (message != null)
			{
				Vertex.Label.Text = message.Text;
				if (message.Category == MessageCategory.Warning)
				{
					Vertex.Label.Foreground = Color.Orange;
				}
				else if (message.Category == MessageCategory.Failure)
				{
					Vertex.Label.Foreground = Color.Red;
				}
				else
				{
					Vertex.Label.Foreground = Color.Black;
				}
			}
			else
			{
				Vertex.Label.Text = string.Empty;
			}
		}

		[EntityDeserialization]
		public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
		{
			// Subdomain data comes first and then the vertex, which is the same order Serialize
			// writes.
			Subdomain.Deserialize(context, entity);
			Link link = entity as Link;
			if (link != null)
			{
				context.Deserialize((IPropertyEntity)link.VertexProperty);
			}
		}

		[EntitySerialization]
		public static void Serialize(IEntitySerializationContext context, IEntity entity)
		{
			Subdomain.Serialize(context, entity);
			Link link = entity as Link;
			if (link != null)
			{
				context.Serialize((IPropertyEntity)link.VertexProperty);
			}
		}

		public Link(UniqueId id, IPatternBuilder builder)
			: base(id, builder)
		{
			// The vertex is presented as a link to the entity.
			PropertyEntity vertexProperty = new PropertyEntity
			{
				Caption = Format.Caption("Vertex"),
				Type = typeof(Vertex),
				Presentation = EntityPresenter.Link
			};
			VertexProperty = vertexProperty;
			AddFeature((IFeature)vertexProperty, -1);
		}
	}
}
