/*
 * Builds ProfileData objects in six shapes, either from explicit values or from random ones. Every
 * method goes through CreateBasic. CreateBasic sets position, orientation, basis and fillet
 * increment, then stores the single basis value into TotalArea or TotalHeight. Each shape method
 * then sets Shape and only the shape-specific fields it handles; the rest keep ProfileData's
 * defaults. The random variants all draw from one unseeded Random created with the factory, so
 * their values differ between runs.
 */
using System;
using Ixbera.Base.Math;
using Ixbera.Main.Design;

namespace Ixbera.Interop.Geometry.Design
{
	public class ProfileDataFactory
	{
		/// <summary>
		/// Shared by all CreateRandom calls, which draw from it one after another.
		/// </summary>
		private readonly Random _rnd;

		/// <summary>
		/// Only the common fields are randomized. The calculation basis is chosen by the caller,
		/// not drawn at random.
		/// </summary>
		public ProfileData CreateRandomCircular(ProfileCalculationBasis cb)
		{
			ProfileData profileData = this.CreateRandomBasic(cb);
			profileData.Shape = ProfileShape.Circular;
			return profileData;
		}

		public ProfileData CreateCircular(Real3 position, Real3 tangent, Real3 normal, bool autoOrientation, ProfileCalculationBasis calculationBasis, double calculationBasisProperty, double filletIncrement)
		{
			ProfileData profileData = this.CreateBasic(position, tangent, normal, autoOrientation, calculationBasis, calculationBasisProperty, filletIncrement);
			profileData.Shape = ProfileShape.Circular;
			return profileData;
		}

		public ProfileData CreateRandomRectangle(ProfileCalculationBasis cb)
		{
			ProfileData profileData = this.CreateRandomBasic(cb);
			profileData.Shape = ProfileShape.Rectangular;
			// Next(0, 101) excludes its upper bound, so PartingRatio is a whole number from 0 to
			// 100. Diameter lies in [0, 1).
			profileData.PartingRatio = (double)this._rnd.Next(0, 101);
			profileData.Diameter = this._rnd.NextDouble();
			return profileData;
		}

		/// <summary>
		/// Rectangles take PartingRatio and Diameter on top of the common fields; DraftAngle and
		/// FilletRatio are not set.
		/// </summary>
		public ProfileData CreateRectangle(Real3 position, Real3 tangent, Real3 normal, bool autoOrientation, ProfileCalculationBasis calculationBasis, double calculationBasisProperty, double partingRatio, double diameter, double filletIncrement)
		{
			ProfileData profileData = this.CreateBasic(position, tangent, normal, autoOrientation, calculationBasis, calculationBasisProperty, filletIncrement);
			profileData.Shape = ProfileShape.Rectangular;
			profileData.Diameter = diameter;
			profileData.PartingRatio = partingRatio;
			return profileData;
		}

		public ProfileData CreateRandomSquare(ProfileCalculationBasis cb)
		{
			ProfileData profileData = this.CreateRandomBasic(cb);
			profileData.Shape = ProfileShape.Square;
			profileData.PartingRatio = (double)this._rnd.Next(0, 101);
			return profileData;
		}

		/// <summary>
		/// Squares add only PartingRatio to the common fields.
		/// </summary>
		public ProfileData CreateSquare(Real3 position, Real3 tangent, Real3 normal, bool autoOrientation, ProfileCalculationBasis calculationBasis, double calculationBasisProperty, double partingRatio, double filletIncrement)
		{
			ProfileData profileData = this.CreateBasic(position, tangent, normal, autoOrientation, calculationBasis, calculationBasisProperty, filletIncrement);
			profileData.Shape = ProfileShape.Square;
			profileData.PartingRatio = partingRatio;
			return profileData;
		}

		public ProfileData CreateRandomGeneric(ProfileCalculationBasis cb)
		{
			ProfileData profileData = this.CreateRandomBasic(cb);
			profileData.Shape = ProfileShape.Generic;
			profileData.PartingRatio = (double)this._rnd.Next(0, 101);
			// Each DraftAngle component is a whole number from 0 to 89, because Next(0, 90)
			// excludes 90. FilletRatio components run from 0 to 100.
			profileData.DraftAngle = new Real2((double)this._rnd.Next(0, 90), (double)this._rnd.Next(0, 90));
			profileData.Diameter = this._rnd.NextDouble();
			profileData.FilletRatio = new Real2((double)this._rnd.Next(0, 101), (double)this._rnd.Next(0, 101));
			return profileData;
		}

		/// <summary>
		/// Generic is the only shape that takes PartingRatio, DraftAngle, Diameter and FilletRatio
		/// together.
		/// </summary>
		public ProfileData CreateGeneric(Real3 position, Real3 tangent, Real3 normal, bool autoOrientation, ProfileCalculationBasis calculationBasis, double calculationBasisProperty, double partingRatio, Real2 draftAngle, double diameter, Real2 filletRatio, double filletIncrement)
		{
			ProfileData profileData = this.CreateBasic(position, tangent, normal, autoOrientation, calculationBasis, calculationBasisProperty, filletIncrement);
			profileData.Shape = ProfileShape.Generic;
			profileData.PartingRatio = partingRatio;
			profileData.DraftAngle = draftAngle;
			profileData.Diameter = diameter;
			profileData.FilletRatio = filletRatio;
			return profileData;
		}

		public ProfileData CreateRandomCompact(ProfileCalculationBasis cb)
		{
			ProfileData profileData = this.CreateRandomBasic(cb);
			profileData.Shape = ProfileShape.Compact;
			profileData.PartingRatio = (double)this._rnd.Next(0, 101);
			profileData.DraftAngle = new Real2((double)this._rnd.Next(0, 90), (double)this._rnd.Next(0, 90));
			profileData.FilletRatio = new Real2((double)this._rnd.Next(0, 101), (double)this._rnd.Next(0, 101));
			return profileData;
		}

		/// <summary>
		/// Compact and Diamond take the same inputs as Generic except Diameter, and differ from
		/// each other only in the Shape value.
		/// </summary>
		public ProfileData CreateCompact(Real3 position, Real3 tangent, Real3 normal, bool autoOrientation, ProfileCalculationBasis calculationBasis, double calculationBasisProperty, double partingRatio, Real2 draftAngle, Real2 filletRatio, double filletIncrement)
		{
			ProfileData profileData = this.CreateBasic(position, tangent, normal, autoOrientation, calculationBasis, calculationBasisProperty, filletIncrement);
			profileData.Shape = ProfileShape.Compact;
			profileData.PartingRatio = partingRatio;
			profileData.DraftAngle = draftAngle;
			profileData.FilletRatio = filletRatio;
			return profileData;
		}

		public ProfileData CreateRandomDiamond(ProfileCalculationBasis cb)
		{
			ProfileData profileData = this.CreateRandomBasic(cb);
			profileData.Shape = ProfileShape.Diamond;
			profileData.PartingRatio = (double)this._rnd.Next(0, 101);
			profileData.DraftAngle = new Real2((double)this._rnd.Next(0, 90), (double)this._rnd.Next(0, 90));
			profileData.FilletRatio = new Real2((double)this._rnd.Next(0, 101), (double)this._rnd.Next(0, 101));
			return profileData;
		}

		public ProfileData CreateDiamond(Real3 position, Real3 tangent, Real3 normal, bool autoOrientation, ProfileCalculationBasis calculationBasis, double calculationBasisProperty, double partingRatio, Real2 draftAngle, Real2 filletRatio, double filletIncrement)
		{
			ProfileData profileData = this.CreateBasic(position, tangent, normal, autoOrientation, calculationBasis, calculationBasisProperty, filletIncrement);
			profileData.Shape = ProfileShape.Diamond;
			profileData.PartingRatio = partingRatio;
			profileData.DraftAngle = draftAngle;
			profileData.FilletRatio = filletRatio;
			return profileData;
		}

		public ProfileDataFactory()
		{
			this._rnd = new Random();
		}

		/// <summary>
		/// Every vector component is drawn from [0, 1) and nothing is normalized here; a tangent
		/// may come out as (0.2, 0.9, 0.4). Next(0, 2) returns 0 or 1, so FindNormal is true about
		/// half the time. The basis value also lies in [0, 1).
		/// </summary>
		private ProfileData CreateRandomBasic(ProfileCalculationBasis calculationBasis)
		{
			Real3 position = new Real3(this._rnd.NextDouble(), this._rnd.NextDouble(), this._rnd.NextDouble());
			Real3 tangent = new Real3(this._rnd.NextDouble(), this._rnd.NextDouble(), this._rnd.NextDouble());
			Real3 normal = new Real3(this._rnd.NextDouble(), this._rnd.NextDouble(), this._rnd.NextDouble());
			bool autoOrientation = this._rnd.Next(0, 2) > 0;
			double calculationBasisProperty = this._rnd.NextDouble();
			double filletIncrement = this._rnd.NextDouble();
			return this.CreateBasic(position, tangent, normal, autoOrientation, calculationBasis, calculationBasisProperty, filletIncrement);
		}

		/// <summary>
		/// The initializer sets CalculationBasis before ResolveCalculationBasisProperty reads it.
		/// Calling the resolver earlier would see the default basis instead.
		/// </summary>
		private ProfileData CreateBasic(Real3 position, Real3 tangent, Real3 normal, bool autoOrientation, ProfileCalculationBasis calculationBasis, double calculationBasisProperty, double filletIncrement)
		{
			ProfileData profileData = new ProfileData
			{
				Position = position,
				Tangent = tangent,
				Normal = normal,
				FindNormal = autoOrientation,
				CalculationBasis = calculationBasis,
				FilletIncrement = filletIncrement
			};
			this.ResolveCalculationBasisProperty(profileData, calculationBasisProperty);
			return profileData;
		}

		/// <summary>
		/// Area stores the value into TotalArea and Height into TotalHeight; any other basis stores
		/// it nowhere. The total that is not written keeps whatever value ProfileData starts with.
		/// </summary>
		private void ResolveCalculationBasisProperty(ProfileData profile, double calculationBasisProperty)
		{
			if (profile.CalculationBasis == ProfileCalculationBasis.Area)
			{
				profile.TotalArea = calculationBasisProperty;
				return;
			}
			if (profile.CalculationBasis == ProfileCalculationBasis.Height)
			{
				profile.TotalHeight = calculationBasisProperty;
			}
		}
	}
}
