/*
 * Builds the default material tree for the casting simulation: a root with five top-level groups,
 * sub-groups beneath them, and leaf materials whose thermal properties are given as
 * temperature-keyed tables. The constructor calls Restore, which takes the computation module from
 * the application, asks it for a fresh root, and then goes down through CreateRootMaterialGroups
 * into one Create method per group. Every group, material and compound is made by that module and
 * linked to its parent right after its name and thumbnail are set, before any numeric property is
 * filled. The module is kept in the Analysis property so that all these methods use the same
 * factory for one restore pass. The thumbnail textures are loaded once per instance by property
 * initializers, which run before the constructor body, so they are ready when Restore assigns
 * them.
 */
using System.Linq;
using Ixbera.Main.Data;

namespace Ixbera.Main.Analysis
{
    /// <summary>
    /// Default content of a material database.
    /// </summary>
    /// <remarks>
    /// This class is a utility class that contains a material database structure pre-filled with
    /// materials for castings, mould/core materials, exothermic compounds, heat exchange devices, and special fluids.
    /// Material properties are
    /// based especially on the sources [Curtis et al. 2000; Loden 2003; Gundlach & Erven 2009; Reikher et al. 2010].
    /// </remarks>
    public class MaterialDatabaseDefault
    {
        /// <summary>
        /// The root material in the default structure.
        /// </summary>
        public IMaterialDatabaseRoot Root { get; private set; }

        /// <summary>
        /// The analysis module.
        /// </summary>
        private IComputationModule Analysis { get; set; }

        /// <summary>
        /// Creates the default material database and restores its content.
        /// </summary>
        public MaterialDatabaseDefault()
        {
            // Restore runs during construction, so a new instance already holds a complete tree in
            // Root. The thumbnail properties it reads have been assigned by their initializers
            // before this body runs, so none of them is still null at this point.
            Restore();
        }

        /// <summary>
        /// Restore the material database with fixed setup.
        /// </summary>
        public void Restore()
        {
            // The module is read from Application.Instance again on every restore and stored for
            // the Create methods below, which all call it through Analysis. It has to be available
            // before an instance is constructed, because the constructor runs Restore at once.
            this.Analysis = Application.Instance.ComputationModule;

            // A new root object is requested on each restore and replaces Root. Any code that kept
            // a reference to the earlier Root still points at the previous tree, which this method
            // neither clears nor changes.
            Root = Analysis.CreateMaterialDatabaseRoot();
            // The name and thumbnail set here belong to the root node itself. The five top-level
            // groups used below are not created in this class; they are read from properties of
            // the root that the module returned.
            Root.Name = "Material Database";
            Root.Thumbnail = ThumbnailMaterialDatabase;

            // The groups are filled only after Root has been assigned. This order matters because
            // CreateRootMaterialGroups reads the Root property directly, not the argument passed
            // to it.
            CreateRootMaterialGroups(Root);
        }

        /// <summary>
        /// Gives each of the five top-level groups its thumbnail and hands it to its own filler
        /// method, in a fixed order: casting, molding, exothermic, heat exchange, special fluids.
        /// Each filler links everything it creates under the group it receives, so a group's
        /// contents depend only on the method it is passed to.
        /// </summary>
        private void CreateRootMaterialGroups(IMaterialDatabaseRoot root)
        {
            Root.CastingMaterials.Thumbnail = ThumbnailCastingMaterials;
            // Of the five top-level groups, only the casting group is given a Description here.
            // The other four keep whatever description the root object gave them.
            Root.CastingMaterials.Description = "This group contains all materials that are poured in liquid state as part of the casting process and for which solidification can be simulated.";
            CreateCastingMaterials(Root.CastingMaterials);

            Root.MoldingMaterials.Thumbnail = ThumbnailMoldingMaterials;
            CreateMoldingMaterials(Root.MoldingMaterials);

            Root.ExothermicCompounds.Thumbnail = ThumbnailExothermicCompounds;
            CreateExothermicCompounds(Root.ExothermicCompounds);

            Root.HeatExchangeDevices.Thumbnail = ThumbnailHeatExchangeDevices;
            CreateHeatExchangeDevices(Root.HeatExchangeDevices);

            Root.SpecialFluids.Thumbnail = ThumbnailSpecialFluids;
            CreateSpecialFluids(Root.SpecialFluids);
        }

        /// <summary>
        /// Creates seven alloy sub-groups under the casting group: aluminium, copper, iron,
        /// magnesium, steel, titanium and zinc, in that order. Each one goes through the same
        /// steps: create it through the module, name it, give it its own thumbnail, link it to the
        /// casting group, then pass it to the matching Create...Alloys method, which attaches
        /// casting materials to it.
        /// </summary>
        private void CreateCastingMaterials(IMaterialGroup groupCastingMaterials)
        {
            IMaterialGroup group1 = this.Analysis.CreateMaterialGroup();
            group1.Name = "Aluminium Alloys";
            group1.Thumbnail = ThumbnailAluminiumAlloys;
            group1.LinkParent(groupCastingMaterials);
            CreateAluminiumAlloys(group1);

            IMaterialGroup group2 = this.Analysis.CreateMaterialGroup();
            group2.Name = "Copper Alloys";
            group2.Thumbnail = ThumbnailCopperAlloys;
            group2.LinkParent(groupCastingMaterials);
            CreateCopperAlloys(group2);

            IMaterialGroup group3 = this.Analysis.CreateMaterialGroup();
            group3.Name = "Iron Alloys";
            group3.Thumbnail = ThumbnailIronAlloys;
            group3.LinkParent(groupCastingMaterials);
            CreateIronAlloys(group3);

            IMaterialGroup group5 = this.Analysis.CreateMaterialGroup();
            group5.Name = "Magnesium Alloys";
            group5.Thumbnail = ThumbnailMagnesiumAlloys;
            group5.LinkParent(groupCastingMaterials);
            CreateMagnesiumAlloys(group5);

            IMaterialGroup group6 = this.Analysis.CreateMaterialGroup();
            group6.Name = "Steel Alloys";
            group6.Thumbnail = ThumbnailSteelAlloys;
            group6.LinkParent(groupCastingMaterials);
            CreateSteelAlloys(group6);

            IMaterialGroup group7 = this.Analysis.CreateMaterialGroup();
            group7.Name = "Titanium Alloys";
            group7.Thumbnail = ThumbnailTitaniumAlloys;
            group7.LinkParent(groupCastingMaterials);
            CreateTitaniumAlloys(group7);

            IMaterialGroup group9 = this.Analysis.CreateMaterialGroup();
            group9.Name = "Zinc Alloys";
            group9.Thumbnail = ThumbnailZincAlloys;
            group9.LinkParent(groupCastingMaterials);
            CreateZincAlloys(group9);
        }

        /// <summary>
        /// Builds six sub-groups under the molding group with the same create, name, thumbnail,
        /// link and fill steps: molding sands, core sands, tool steels, ceramic shells, chill
        /// materials and insulating sleeves. All of their leaf entries are created as molding
        /// materials, and none of them is given FractionSolid, solidus, liquidus or latent heat
        /// values.
        /// </summary>
        private void CreateMoldingMaterials(IMaterialGroup groupMoldingMaterials)
        {
            IMaterialGroup group1 = this.Analysis.CreateMaterialGroup();
            group1.Name = "Molding Sands";
            group1.Thumbnail = ThumbnailMoldingSands;
            group1.LinkParent(groupMoldingMaterials);
            CreateMoldingSands(group1);

            IMaterialGroup group2 = this.Analysis.CreateMaterialGroup();
            group2.Name = "Core Sands";
            group2.Thumbnail = ThumbnailCoreSands;
            group2.LinkParent(groupMoldingMaterials);
            CreateCoreSands(group2);

            IMaterialGroup group3 = this.Analysis.CreateMaterialGroup();
            group3.Name = "Tool Steels";
            group3.Thumbnail = ThumbnailToolSteels;
            group3.LinkParent(groupMoldingMaterials);
            CreateToolSteels(group3);

            IMaterialGroup group4 = this.Analysis.CreateMaterialGroup();
            group4.Name = "Ceramic Shells";
            group4.Thumbnail = ThumbnailCeramicShells;
            group4.LinkParent(groupMoldingMaterials);
            CreateCeramicShells(group4);

            IMaterialGroup group5 = this.Analysis.CreateMaterialGroup();
            group5.Name = "Chill Materials";
            group5.Thumbnail = ThumbnailChillMaterials;
            group5.LinkParent(groupMoldingMaterials);
            CreateChillMaterials(group5);

            IMaterialGroup group6 = this.Analysis.CreateMaterialGroup();
            group6.Name = "Insulating Sleeves";
            group6.Thumbnail = ThumbnailInsulatingSleeves;
            group6.LinkParent(groupMoldingMaterials);
            CreateInsulatingSleeves(group6);
        }

        /// <summary>
        /// Adds one exothermic compound. Its conductivity, density and heat tables are filled like
        /// those of the other materials, and it also gets reaction data: an ignition temperature, a
        /// total reaction time, a total specific reaction heat and a release curve.
        /// </summary>
        private void CreateExothermicCompounds(IMaterialGroup groupExothermicCompounds)
        {
            IExothermicCompound c1 = this.Analysis.CreateExothermicCompound();
            c1.Name = "Generic Thermite Powder";
            c1.Description = "Theoretical thermite mixture for exothermic feeder sleeves (no actual measured data).\nComposition:\n- Fe₂O₃ 70%\n- SiO₂ 10%\n- Al₂O₃ 5%\n- Al 15%\nTaken from Yucel et al. (2018)";
            c1.Thumbnail = this.ThumbnailMaterial;
            c1.LinkParent(groupExothermicCompounds);

            // The value 25 is shared only with the Cold-Box core sand. It is lower than the 100
            // used for every casting material and higher than the 0 used for most molding
            // materials.
            c1.DiscretizationRank = 25L;

            c1.InitialTemperature = 25d;
            // This expression evaluates to 0.375, which equals k/(ρ·c) taken from the first row of
            // each table below: 0.3 / (800 · 1000) = 3.75e-7 m²/s, or 0.375 when written in mm²/s
            // as on the Air entry. DefaultDiffusivity is still a separate number, so editing those
            // rows does not update it.
            c1.DefaultDiffusivity = (0.3/0.8);

            // The first argument of Append is the temperature key and the second is the property
            // value, as in every temperature table in this class. Here conductivity rises from 0.3
            // to 0.8 across three points between 25 and 1200.
            c1.ThermalConductivity.Append(25d, 0.3);      // W/(m·K) – solid phase, slag material
            c1.ThermalConductivity.Append(600.0, 0.4);
            c1.ThermalConductivity.Append(1200.0, 0.8);

            // Density stays at 800 up to 600 and then falls by only 20 to 780 at 1200. The
            // intermediate point sits at 800, the same value as IgnitionTemperature below.
            c1.VolumetricMassDensity.Append(25d, 800d);     // kg/m³ – solid powder
            c1.VolumetricMassDensity.Append(600.0, 800.0);
            c1.VolumetricMassDensity.Append(800.0, 790.0);
            c1.VolumetricMassDensity.Append(1200.0, 780.0);

            // Specific heat rises briefly to 1100 at 200, returns to 1000 at 400, and then holds
            // at 1050 from 600 upward. The three repeated 1050 points keep the table flat over
            // that span.
            c1.SpecificHeatCapacity.Append(25d, 1000d);      // J/(kg·K)
            c1.SpecificHeatCapacity.Append(200.0, 1100.0);
            c1.SpecificHeatCapacity.Append(400.0, 1000.0);
            c1.SpecificHeatCapacity.Append(600.0, 1050.0);
            c1.SpecificHeatCapacity.Append(800.0, 1050.0);
            c1.SpecificHeatCapacity.Append(1200.0, 1050.0);

            // The ignition point of 800 lies inside the 25 to 1200 range that the property tables
            // cover, so they give values on both sides of the temperature where the reaction
            // starts.
            c1.IgnitionTemperature = 800d;
            // TotalReactionTime equals the last key of SpecificReactionHeat (150), and
            // TotalSpecificReactionHeat equals its first value (2400). These scalars are stored
            // apart from the curve, so changing one without the other leaves them out of step.
            c1.TotalReactionTime = 150d;
            c1.TotalSpecificReactionHeat = 2400d;
            // The keys of this curve run from 0 to 150, the value of TotalReactionTime, rather
            // than over temperatures. The value halves from 2400 to 1200 by 30, drops to 150 by
            // 120 and reaches 0 at 150. With straight segments between the points, the value at 15
            // would be 1800.
            c1.SpecificReactionHeat.Append(0d, 2400d);
            c1.SpecificReactionHeat.Append(30d, 1200d);
            c1.SpecificReactionHeat.Append(120d, 150d);
            c1.SpecificReactionHeat.Append(150d, 0d);
        }

        private void CreateHeatExchangeDevices(IMaterialGroup groupHeatExchangeDevices)
        {
        }

        /// <summary>
        /// Adds a single entry, Air, to the special-fluids group. It is made through the
        /// molding-material factory, like the mold and core materials, rather than as a casting
        /// material, and it gets no solidification data.
        /// </summary>
        private void CreateSpecialFluids(IMaterialGroup groupSpecialFluids)
        {
            IMoldingMaterial m1 = this.Analysis.CreateMoldingMaterial();
            m1.Name = "Air";
            m1.Thumbnail = this.ThumbnailMaterial;
            m1.LinkParent(groupSpecialFluids);

            // DiscretizationRank 50 appears only on this entry in the whole class.
            m1.DiscretizationRank = 50L;

            // Each of the three property tables holds a single point at 25, so there is no second
            // temperature to vary between. The same three units are written beside the matching
            // tables of the exothermic compound.
            m1.ThermalConductivity.Append(25.0, 0.03); // W/(m·K)
            m1.VolumetricMassDensity.Append(25.0, 1.0);    // kg/m³
            m1.SpecificHeatCapacity.Append(25.0, 1000.0);   // J/(kg·K)
            m1.InitialTemperature = 25d;
            // The value 1.053 is also given to the plain Ceramic shell material further down. Like
            // every DefaultDiffusivity here, it is set directly and not computed from the
            // one-point tables above.
            m1.DefaultDiffusivity = 1.053;    // mm²/s

        }

        /// <summary>
        /// Adds eight aluminium casting alloys. Each casting material in this class follows the
        /// same sequence: create, name, thumbnail, link, DiscretizationRank 100, then conductivity,
        /// density and specific-heat tables, a two-point FractionSolid table, solidus and liquidus,
        /// and finally initial temperature, default diffusivity and specific latent heat.
        /// </summary>
        private void CreateAluminiumAlloys(IMaterialGroup groupAluminiumAlloys)
        {
            ICastingMaterial m = this.Analysis.CreateCastingMaterial();
            m.Name = "A356 AlSi7Mg";
            m.Thumbnail = this.ThumbnailMaterial;
            m.LinkParent(groupAluminiumAlloys);

            // Every casting material created in this class uses DiscretizationRank 100.
            m.DiscretizationRank = 100L;

            // Conductivity stays near its solid level up to 560 and then falls from 162 to 83 by
            // 616, the liquidus. Because of the extra point at 560, five above the solidus of 555,
            // the steep segment begins slightly inside the freezing range rather than at the
            // solidus.
            m.ThermalConductivity.Append(25.0, 182.0);
            m.ThermalConductivity.Append(555.0, 169.0);
            m.ThermalConductivity.Append(560.0, 162.0);
            m.ThermalConductivity.Append(616.0, 83.0);
            m.ThermalConductivity.Append(700.0, 85.5);
            // Density falls from 2678 at 25 to 2404 at 700. The largest single step, 2566 to 2432,
            // lies between 560 and 616, across the freezing range; the steps on either side are
            // 107 over 530 degrees and 28 over 84.
            m.VolumetricMassDensity.Append(25.0, 2678.0);
            m.VolumetricMassDensity.Append(555.0, 2571.0);
            m.VolumetricMassDensity.Append(560.0, 2566.0);
            m.VolumetricMassDensity.Append(616.0, 2432.0);
            m.VolumetricMassDensity.Append(700.0, 2404.0);
            // The specific-heat table has no point at 560, although the conductivity and density
            // tables do. Tables of the same material need not share keys, and most materials below
            // use different key sets per table.
            m.SpecificHeatCapacity.Append(25.0, 895.0);
            m.SpecificHeatCapacity.Append(555.0, 1120.0);
            m.SpecificHeatCapacity.Append(616.0, 1140.0);
            m.SpecificHeatCapacity.Append(700.0, 1160.0);

            // The two FractionSolid points mark fully solid (1.0) at 555 and fully liquid (0.0) at
            // 616, which gives a 61-degree freezing range. If the table is read with a straight
            // line between its points, the midpoint 585.5 would have a fraction solid of 0.5.
            m.FractionSolid.Append(555.0, 1.0);
            m.FractionSolid.Append(616.0, 0.0);
            // SolidusTemperature and LiquidusTemperature are scalars stored apart from the
            // FractionSolid table, so changing one does not move the other. In this alloy both
            // carry the same two temperatures.
            m.SolidusTemperature = 555.0;
            m.LiquidusTemperature = 616.0;

            // The starting temperature of 720 lies 104 above the liquidus of 616. Every casting
            // material in this class starts above its own liquidus.
            m.InitialTemperature = 720.0;
            // DefaultDiffusivity is a fixed number set separately from the tables above. Editing
            // the conductivity, density or heat tables leaves it unchanged.
            m.DefaultDiffusivity = 29.94;
            m.SpecificLatentHeat = 417;

            ICastingMaterial m1 = this.Analysis.CreateCastingMaterial();
            m1.Name = "AlSi9Cu3(Fe)";
            m1.Thumbnail = this.ThumbnailMaterial;
            m1.LinkParent(groupAluminiumAlloys);

            m1.DiscretizationRank = 100L;

            // For AlSi9Cu3(Fe), conductivity holds at 140 from 25 up to the solidus of 490, halves
            // to 70 by 620 and stays at 70 to 700. The drop therefore ends 40 above the liquidus
            // of 580.
            m1.ThermalConductivity.Append(25.0, 140.0);
            m1.ThermalConductivity.Append(490.0, 140.0);
            m1.ThermalConductivity.Append(620.0, 70.0);
            m1.ThermalConductivity.Append(700.0, 70.0);
            // The density and specific-heat tables of this alloy reach 1500, while its
            // conductivity table stops at 700. Each table covers its own temperature span.
            m1.VolumetricMassDensity.Append(25.0, 2750.0);
            m1.VolumetricMassDensity.Append(490.0, 2650.0);
            m1.VolumetricMassDensity.Append(580.0, 2570.0);
            m1.VolumetricMassDensity.Append(1500.0, 2300.0);
            // Specific heat rises from 860 to a maximum of 1150 at the solidus, then eases to 1050
            // at the liquidus and holds there up to 1500.
            m1.SpecificHeatCapacity.Append(25.0, 860.0);
            m1.SpecificHeatCapacity.Append(490.0, 1150.0);
            m1.SpecificHeatCapacity.Append(580.0, 1050.0);
            m1.SpecificHeatCapacity.Append(1500.0, 1050.0);

            // The freezing range runs from 490 to 580, 90 degrees wide, with the starting
            // temperature of 720 lying 140 above the liquidus.
            m1.FractionSolid.Append(490.0, 1.0);
            m1.FractionSolid.Append(580.0, 0.0);
            m1.SolidusTemperature = 490.0;
            m1.LiquidusTemperature = 580.0;

            m1.InitialTemperature = 720.0;
            m1.DefaultDiffusivity = 28.42;
            m1.SpecificLatentHeat = 480;

            ICastingMaterial m2 = this.Analysis.CreateCastingMaterial();
            m2.Name = "AlSi10Mg";
            m2.Thumbnail = this.ThumbnailMaterial;
            m2.LinkParent(groupAluminiumAlloys);

            m2.DiscretizationRank = 100L;

            // For AlSi10Mg, conductivity rises from 130 to 150 at the solidus of 555, falls to 70
            // at the liquidus of 595, then rises again to 80 at 700.
            m2.ThermalConductivity.Append(25.0, 130.0);
            m2.ThermalConductivity.Append(555.0, 150.0);
            m2.ThermalConductivity.Append(595.0, 70.0);
            m2.ThermalConductivity.Append(700.0, 80.0);
            // Density falls by 100 between the solidus and liquidus (2540 to 2440), the largest
            // drop per degree in this table.
            m2.VolumetricMassDensity.Append(25.0, 2650.0);
            m2.VolumetricMassDensity.Append(555.0, 2540.0);
            m2.VolumetricMassDensity.Append(595.0, 2440.0);
            m2.VolumetricMassDensity.Append(1500.0, 2200.0);
            // Specific heat rises from 970 to 1170 at the solidus and then stays at 1170 through
            // 595 and 1500, because the last three points repeat the same value.
            m2.SpecificHeatCapacity.Append(25.0, 970);
            m2.SpecificHeatCapacity.Append(555.0, 1170.0);
            m2.SpecificHeatCapacity.Append(595.0, 1170.0);
            m2.SpecificHeatCapacity.Append(1500.0, 1170.0);

            // The freezing range of this alloy is 40 degrees, from 555 to 595.
            m2.FractionSolid.Append(555.0, 1.0);
            m2.FractionSolid.Append(595.0, 0.0);
            m2.SolidusTemperature = 555.0;
            m2.LiquidusTemperature = 595.0;

            m2.InitialTemperature = 700.0;
            m2.DefaultDiffusivity = 39.48;
            m2.SpecificLatentHeat = 475;

            ICastingMaterial m3 = this.Analysis.CreateCastingMaterial();
            m3.Name = "AlSi12";
            m3.Thumbnail = this.ThumbnailMaterial;
            m3.LinkParent(groupAluminiumAlloys);

            m3.DiscretizationRank = 100L;

            // The AlSi12 tables start at 20 rather than 25, the only aluminium alloy here to do
            // so. Conductivity drops from 150 to 80 within the 8 degrees between 574 and 582.
            m3.ThermalConductivity.Append(20.0, 170.0);
            m3.ThermalConductivity.Append(574.0, 150.0);
            m3.ThermalConductivity.Append(582.0, 80.0);
            m3.ThermalConductivity.Append(1500.0, 100.0);
            // Density drops by 90 over that same 8-degree span, then by another 380 spread over
            // the 918 degrees up to 1500.
            m3.VolumetricMassDensity.Append(20.0, 2680.0);
            m3.VolumetricMassDensity.Append(574.0, 2570.0);
            m3.VolumetricMassDensity.Append(582.0, 2480.0);
            m3.VolumetricMassDensity.Append(1500.0, 2100.0);
            // Specific heat is flat at 1120 across the freezing range and rises only to 1140 at
            // 1500.
            m3.SpecificHeatCapacity.Append(20.0, 870.0);
            m3.SpecificHeatCapacity.Append(574.0, 1120.0);
            m3.SpecificHeatCapacity.Append(582.0, 1120.0);
            m3.SpecificHeatCapacity.Append(1500.0, 1140.0);

            // At 8 degrees, from 574 to 582, this is the narrowest freezing range among the
            // aluminium alloys, so the FractionSolid line is steep: with a straight line between
            // the points, 578 would sit halfway at 0.5.
            m3.FractionSolid.Append(574.0, 1.0);
            m3.FractionSolid.Append(582.0, 0.0);
            m3.SolidusTemperature = 574.0;
            m3.LiquidusTemperature = 582.0;

            m3.InitialTemperature = 700.0;
            m3.DefaultDiffusivity = 46.99;
            m3.SpecificLatentHeat = 360;

            ICastingMaterial m4 = this.Analysis.CreateCastingMaterial();
            m4.Name = "AlSi18CuNiMg";
            m4.Thumbnail = this.ThumbnailMaterial;
            m4.LinkParent(groupAluminiumAlloys);

            m4.DiscretizationRank = 100L;

            // For AlSi18CuNiMg, conductivity eases from 130 to 125 at the solidus of 520 and falls
            // to 70 at the liquidus of 675.
            m4.ThermalConductivity.Append(25.0, 130.0);
            m4.ThermalConductivity.Append(520.0, 125.0);
            m4.ThermalConductivity.Append(675.0, 70.0);
            m4.ThermalConductivity.Append(700.0, 70.0);
            // The density table has a point at 591, inside the freezing range, which the other
            // tables of this alloy do not use. It splits the 110 drop between 520 and 675 into
            // steps of 100 and 10.
            m4.VolumetricMassDensity.Append(25.0, 2700.0);
            m4.VolumetricMassDensity.Append(520.0, 2610.0);
            m4.VolumetricMassDensity.Append(591.0, 2510.0);
            m4.VolumetricMassDensity.Append(675.0, 2500.0);
            m4.VolumetricMassDensity.Append(1000.0, 2415.0);
            // Specific heat climbs steeply from 860 to 1110 by 350 and then stays nearly flat,
            // ending at 1120 at 700.
            m4.SpecificHeatCapacity.Append(25.0, 860.0);
            m4.SpecificHeatCapacity.Append(350.0, 1110.0);
            m4.SpecificHeatCapacity.Append(520.0, 1110.0);
            m4.SpecificHeatCapacity.Append(675.0, 1115.0);
            m4.SpecificHeatCapacity.Append(700.0, 1120.0);

            // The freezing range of 155 degrees, from 520 to 675, is tied with AlZn5Mg as the
            // widest among the aluminium alloys. Its latent heat of 553, set below, is the highest
            // in the class.
            m4.FractionSolid.Append(520.0, 1.0);
            m4.FractionSolid.Append(675.0, 0.0);
            m4.SolidusTemperature = 520.0;
            m4.LiquidusTemperature = 675.0;

            m4.InitialTemperature = 750.0;
            m4.DefaultDiffusivity = 25.09;
            m4.SpecificLatentHeat = 553;

            ICastingMaterial m5 = this.Analysis.CreateCastingMaterial();
            m5.Name = "AlZn5Mg Castadur 50";
            m5.Thumbnail = this.ThumbnailMaterial;
            m5.LinkParent(groupAluminiumAlloys);

            m5.DiscretizationRank = 100L;

            // For AlZn5Mg, conductivity rises from 130 to 170 by 500 and holds at 170 until 550.
            // It then falls to 95 at the liquidus of 655 and to 90 at 700.
            m5.ThermalConductivity.Append(25.0, 130.0);
            m5.ThermalConductivity.Append(500.0, 170.0);
            m5.ThermalConductivity.Append(550.0, 170.0);
            m5.ThermalConductivity.Append(655.0, 95.0);
            m5.ThermalConductivity.Append(700.0, 90.0);
            // Density loses 180 between 550 and 655, compared with 110 over the 525 degrees before
            // that.
            m5.VolumetricMassDensity.Append(25.0, 2810.0);
            m5.VolumetricMassDensity.Append(500.0, 2710.0);
            m5.VolumetricMassDensity.Append(550.0, 2700.0);
            m5.VolumetricMassDensity.Append(655.0, 2520.0);
            m5.VolumetricMassDensity.Append(700.0, 2500.0);
            m5.SpecificHeatCapacity.Append(25.0, 860.0);
            m5.SpecificHeatCapacity.Append(500.0, 990.0);
            m5.SpecificHeatCapacity.Append(655.0, 1100.0);
            m5.SpecificHeatCapacity.Append(700.0, 1120.0);

            // The freezing range runs from 500 to 655, and the starting temperature of 750 lies 95
            // above the liquidus.
            m5.FractionSolid.Append(500.0, 1.0);
            m5.FractionSolid.Append(655.0, 0.0);
            m5.SolidusTemperature = 500.0;
            m5.LiquidusTemperature = 655.0;

            m5.InitialTemperature = 750.0;
            m5.DefaultDiffusivity = 34.27;
            m5.SpecificLatentHeat = 400;

            ICastingMaterial m6 = this.Analysis.CreateCastingMaterial();
            m6.Name = "AlMg3";
            m6.Thumbnail = this.ThumbnailMaterial;
            m6.LinkParent(groupAluminiumAlloys);

            m6.DiscretizationRank = 100L;

            // For AlMg3, conductivity rises from 110 to 130 at the solidus of 593, falls to 90 at
            // the liquidus of 643, and stays at 90 up to 1500.
            m6.ThermalConductivity.Append(25.0, 110.0);
            m6.ThermalConductivity.Append(593.0, 130.0);
            m6.ThermalConductivity.Append(643.0, 90.0);
            m6.ThermalConductivity.Append(1500.0, 90.0);
            // Density drops by 140 across the 50-degree freezing range, from 2540 to 2400, and
            // then by 200 more over the 857 degrees up to 1500.
            m6.VolumetricMassDensity.Append(25.0, 2660.0);
            m6.VolumetricMassDensity.Append(593.0, 2540.0);
            m6.VolumetricMassDensity.Append(643.0, 2400.0);
            m6.VolumetricMassDensity.Append(1500.0, 2200.0);
            // Specific heat reaches 1100 at the solidus and stays at 1100 through the liquidus and
            // up to 1500.
            m6.SpecificHeatCapacity.Append(25.0, 900.0);
            m6.SpecificHeatCapacity.Append(593.0, 1100.0);
            m6.SpecificHeatCapacity.Append(643.0, 1100.0);
            m6.SpecificHeatCapacity.Append(1500.0, 1100.0);

            m6.FractionSolid.Append(593.0, 1.0);
            m6.FractionSolid.Append(643.0, 0.0);
            m6.SolidusTemperature = 593.0;
            m6.LiquidusTemperature = 643.0;

            m6.InitialTemperature = 720.0;
            m6.DefaultDiffusivity = 32.05;
            m6.SpecificLatentHeat = 400;

            ICastingMaterial m7 = this.Analysis.CreateCastingMaterial();
            m7.Name = "AlMg5";
            m7.Thumbnail = this.ThumbnailMaterial;
            m7.LinkParent(groupAluminiumAlloys);

            m7.DiscretizationRank = 100L;

            // For AlMg5, conductivity follows the same shape as AlMg3 with the key temperatures
            // shifted: 130 at its solidus of 577, then 90 at its liquidus of 635 and beyond.
            m7.ThermalConductivity.Append(25.0, 120.0);
            m7.ThermalConductivity.Append(577.0, 130.0);
            m7.ThermalConductivity.Append(635.0, 90.0);
            m7.ThermalConductivity.Append(700.0, 90.0);
            // The density table extends to 1000, while the conductivity and specific-heat tables
            // of this alloy stop at 700.
            m7.VolumetricMassDensity.Append(25.0, 2650.0);
            m7.VolumetricMassDensity.Append(577.0, 2535.0);
            m7.VolumetricMassDensity.Append(635.0, 2400.0);
            m7.VolumetricMassDensity.Append(1000.0, 2320.0);
            m7.SpecificHeatCapacity.Append(25.0, 930.0);
            m7.SpecificHeatCapacity.Append(577.0, 1160.0);
            m7.SpecificHeatCapacity.Append(635.0, 1170.0);
            m7.SpecificHeatCapacity.Append(700.0, 1180.0);

            // The freezing range runs from 577 to 635, 58 degrees wide.
            m7.FractionSolid.Append(577.0, 1.0);
            m7.FractionSolid.Append(635.0, 0.0);
            m7.SolidusTemperature = 577.0;
            m7.LiquidusTemperature = 635.0;

            m7.InitialTemperature = 720.0;
            // The DefaultDiffusivity of 32.05 repeats the value of AlMg3 exactly, even though the
            // two alloys have different tables.
            m7.DefaultDiffusivity = 32.05;
            m7.SpecificLatentHeat = 385;
        }

        /// <summary>
        /// Adds two copper casting alloys, following the same sequence as the aluminium group.
        /// </summary>
        private void CreateCopperAlloys(IMaterialGroup groupCopperAlloys)
        {
            ICastingMaterial m = this.Analysis.CreateCastingMaterial();
            m.Name = "CuAl10Fe5Ni5";
            m.Thumbnail = this.ThumbnailMaterial;
            m.LinkParent(groupCopperAlloys);

            m.DiscretizationRank = 100L;

            // For CuAl10Fe5Ni5, the conductivity table starts at 20 while density starts at 25.
            // Conductivity rises from 51 to 140 at the solidus of 1020 and then falls to 120 at
            // the liquidus of 1040.
            m.ThermalConductivity.Append(20.0, 51d);
            m.ThermalConductivity.Append(400.0, 80d);
            m.ThermalConductivity.Append(1020.0, 140d);
            m.ThermalConductivity.Append(1040.0, 120d);
            // Density has only three points. Its largest drop, 350, lies within the 20 degrees
            // between solidus and liquidus.
            m.VolumetricMassDensity.Append(25.0, 7600d);
            m.VolumetricMassDensity.Append(1020.0, 7050d);
            m.VolumetricMassDensity.Append(1040.0, 6700d);
            m.SpecificHeatCapacity.Append(20.0, 420d);
            m.SpecificHeatCapacity.Append(1020.0, 490d);
            m.SpecificHeatCapacity.Append(1040.0, 530d);

            // The freezing range is only 20 degrees, from 1020 to 1040, the narrowest among the
            // copper and iron materials here.
            m.FractionSolid.Append(1020.0, 1.0);
            m.FractionSolid.Append(1040.0, 0.0);
            m.SolidusTemperature = 1020.0;
            m.LiquidusTemperature = 1040.0;

            // The starting temperature of 1200 is 160 above the liquidus.
            m.InitialTemperature = 1200.0;
            m.DefaultDiffusivity = 1.337;
            m.SpecificLatentHeat = 240;

            ICastingMaterial m1 = this.Analysis.CreateCastingMaterial();
            m1.Name = "CuSn5Zn5Pb5";
            m1.Thumbnail = this.ThumbnailMaterial;
            m1.LinkParent(groupCopperAlloys);

            m1.DiscretizationRank = 100L;

            // For CuSn5Zn5Pb5, conductivity rises from 72 to 180 at the solidus of 860, drops to
            // 145 at the liquidus of 1030, and ends at 150 at 1400.
            m1.ThermalConductivity.Append(20.0, 72.0);
            m1.ThermalConductivity.Append(860.0, 180.0);
            m1.ThermalConductivity.Append(1030.0, 145.0);
            m1.ThermalConductivity.Append(1400.0, 150.0);
            // The density table ends at 1300, while the conductivity and specific-heat tables
            // reach 1400.
            m1.VolumetricMassDensity.Append(25.0, 8740.0);
            m1.VolumetricMassDensity.Append(860.0, 8530.0);
            m1.VolumetricMassDensity.Append(1030.0, 8200.0);
            m1.VolumetricMassDensity.Append(1300.0, 8000.0);
            m1.SpecificHeatCapacity.Append(20.0, 380.0);
            m1.SpecificHeatCapacity.Append(860.0, 410.0);
            m1.SpecificHeatCapacity.Append(1030.0, 450.0);
            m1.SpecificHeatCapacity.Append(1400.0, 460.0);

            // The freezing range of 170 degrees, from 860 to 1030, is wide compared with the 20
            // degrees of the other copper alloy. The starting temperature of 1200 lies 170 above
            // the liquidus.
            m1.FractionSolid.Append(860.0, 1.0);
            m1.FractionSolid.Append(1030.0, 0.0);
            m1.SolidusTemperature = 860.0;
            m1.LiquidusTemperature = 1030.0;

            m1.InitialTemperature = 1200.0;
            m1.DefaultDiffusivity = 39.3;
            m1.SpecificLatentHeat = 200;
        }

        /// <summary>
        /// Adds nine iron casting materials: gray iron, a high-chromium white iron, three EN-GJL
        /// grades and four EN-GJS grades. Each carries a Description string along with the usual
        /// tables.
        /// </summary>
        private void CreateIronAlloys(IMaterialGroup groupIronAlloys)
        {
            ICastingMaterial m1 = this.Analysis.CreateCastingMaterial();
            m1.Name = "Gray Iron";
            m1.Description = "Saturation Degree 0.85";
            m1.Thumbnail = this.ThumbnailMaterial;
            m1.LinkParent(groupIronAlloys);

            m1.DiscretizationRank = 100L;

            // The three gray-iron tables share the same eight temperature keys, from 25 to 1400.
            // Conductivity falls steadily from 46 to 30 at 1200 and then rises to 33 at 1400.
            m1.ThermalConductivity.Append(25.0, 46.0);
            m1.ThermalConductivity.Append(200.0, 46.0);
            m1.ThermalConductivity.Append(400.0, 44.0);
            m1.ThermalConductivity.Append(600.0, 41.0);
            m1.ThermalConductivity.Append(900.0, 37.0);
            m1.ThermalConductivity.Append(1150.0, 31.0);
            m1.ThermalConductivity.Append(1200.0, 30.0);
            m1.ThermalConductivity.Append(1400.0, 33.0);
            m1.VolumetricMassDensity.Append(25.0, 7230.0);
            m1.VolumetricMassDensity.Append(200.0, 7180.0);
            m1.VolumetricMassDensity.Append(400.0, 7120.0);
            m1.VolumetricMassDensity.Append(600.0, 7000.0);
            m1.VolumetricMassDensity.Append(900.0, 6900.0);
            m1.VolumetricMassDensity.Append(1150.0, 6825.0);
            m1.VolumetricMassDensity.Append(1200.0, 6820.0);
            m1.VolumetricMassDensity.Append(1400.0, 6600.0);
            // Specific heat peaks at 745 at 1150, the solidus, dips to 735 at 1200, and rises
            // again to 820 at 1400.
            m1.SpecificHeatCapacity.Append(25.0, 470.0);
            m1.SpecificHeatCapacity.Append(200.0, 480.0);
            m1.SpecificHeatCapacity.Append(400.0, 510.0);
            m1.SpecificHeatCapacity.Append(600.0, 580.0);
            m1.SpecificHeatCapacity.Append(900.0, 660.0);
            m1.SpecificHeatCapacity.Append(1150.0, 745.0);
            m1.SpecificHeatCapacity.Append(1200.0, 735.0);
            m1.SpecificHeatCapacity.Append(1400.0, 820.0);

            m1.FractionSolid.Append(1200.0, 0.0);
            m1.FractionSolid.Append(1150.0, 1.0);
            m1.SolidusTemperature = 1150;
            m1.LiquidusTemperature = 1200;

            // The starting temperature of 1300 is 100 above the liquidus of 1200. The
            // DefaultDiffusivity of 6 differs from the 4 used by all the other iron materials in
            // this group.
            m1.InitialTemperature = 1300.0;
            m1.DefaultDiffusivity = 6d;
            m1.SpecificLatentHeat = 260;

            ICastingMaterial m2 = this.Analysis.CreateCastingMaterial();
            m2.Name = "White Cast Iron";
            m2.Description = "with 27% Cr";
            m2.Thumbnail = this.ThumbnailMaterial;
            m2.LinkParent(groupIronAlloys);

            m2.DiscretizationRank = 100L;

            // For the white iron, conductivity rises from 16 to 28 at the solidus of 1280 and
            // falls to 22 at the liquidus of 1380, staying at 22 up to 1450.
            m2.ThermalConductivity.Append(25.0, 16.0);
            m2.ThermalConductivity.Append(200.0, 17.0);
            m2.ThermalConductivity.Append(600.0, 20.0);
            m2.ThermalConductivity.Append(900.0, 24.0);
            m2.ThermalConductivity.Append(1100.0, 27.0);
            m2.ThermalConductivity.Append(1280.0, 28.0);
            m2.ThermalConductivity.Append(1380.0, 22.0);
            m2.ThermalConductivity.Append(1450.0, 22.0);
            // Density loses 280 across the 100-degree freezing range (7200 to 6920) and only 20
            // more by 1450.
            m2.VolumetricMassDensity.Append(25.0, 7650.0);
            m2.VolumetricMassDensity.Append(200.0, 7600.0);
            m2.VolumetricMassDensity.Append(600.0, 7450.0);
            m2.VolumetricMassDensity.Append(900.0, 7350.0);
            m2.VolumetricMassDensity.Append(1100.0, 7250.0);
            m2.VolumetricMassDensity.Append(1280.0, 7200.0);
            m2.VolumetricMassDensity.Append(1380.0, 6920.0);
            m2.VolumetricMassDensity.Append(1450.0, 6900.0);
            m2.SpecificHeatCapacity.Append(25.0, 480.0);
            m2.SpecificHeatCapacity.Append(200.0, 510.0);
            m2.SpecificHeatCapacity.Append(600.0, 600.0);
            m2.SpecificHeatCapacity.Append(900.0, 670.0);
            m2.SpecificHeatCapacity.Append(1100.0, 720.0);
            m2.SpecificHeatCapacity.Append(1280.0, 730.0);
            m2.SpecificHeatCapacity.Append(1380.0, 800.0);
            m2.SpecificHeatCapacity.Append(1450.0, 820.0);

            m2.FractionSolid.Append(1380.0, 0.0);
            m2.FractionSolid.Append(1280.0, 1.0);
            m2.SolidusTemperature = 1280;
            m2.LiquidusTemperature = 1380;

            // The starting temperature of 1430 lies 50 above the liquidus, and the
            // DefaultDiffusivity of 4 is shared with the EN grades below.
            m2.InitialTemperature = 1430;
            m2.DefaultDiffusivity = 4d;
            m2.SpecificLatentHeat = 250;

            ICastingMaterial m3 = this.Analysis.CreateCastingMaterial();
            m3.Name = "EN-GJL-200";
            m3.Description = "Average values without specific spectral analysis or degree of saturation.";
            m3.Thumbnail = this.ThumbnailMaterial;
            m3.LinkParent(groupIronAlloys);

            m3.DiscretizationRank = 100L;

            // The seven EN-GJL and EN-GJS entries use the same pattern of eleven keys: 25, 200,
            // 400, 600, 800, 1000, then the two FractionSolid temperatures of the grade, then
            // 1200, 1300 and 1400. Only the two keys between 1000 and 1200 shift from grade to
            // grade.
            m3.ThermalConductivity.Append(25.0, 52.0);
            m3.ThermalConductivity.Append(200.0, 47.5);
            m3.ThermalConductivity.Append(400.0, 42.5);
            m3.ThermalConductivity.Append(600.0, 37.5);
            m3.ThermalConductivity.Append(800.0, 33.5);
            m3.ThermalConductivity.Append(1000.0, 31.5);
            m3.ThermalConductivity.Append(1142.0, 30.5);
            m3.ThermalConductivity.Append(1172.0, 28.5);
            m3.ThermalConductivity.Append(1200.0, 28.2);
            m3.ThermalConductivity.Append(1300.0, 29.0);
            m3.ThermalConductivity.Append(1400.0, 30.0);
            // For EN-GJL-200, density falls by about 46 per 200 degrees up to 1000, then by 125
            // across the 30 degrees between 1142 and 1172.
            m3.VolumetricMassDensity.Append(25.0, 7150.0);
            m3.VolumetricMassDensity.Append(200.0, 7108.0);
            m3.VolumetricMassDensity.Append(400.0, 7062.0);
            m3.VolumetricMassDensity.Append(600.0, 7016.0);
            m3.VolumetricMassDensity.Append(800.0, 6970.0);
            m3.VolumetricMassDensity.Append(1000.0, 6922.0);
            m3.VolumetricMassDensity.Append(1142.0, 6890.0);
            m3.VolumetricMassDensity.Append(1172.0, 6765.0);
            m3.VolumetricMassDensity.Append(1200.0, 6755.0);
            m3.VolumetricMassDensity.Append(1300.0, 6685.0);
            m3.VolumetricMassDensity.Append(1400.0, 6615.0);
            // Specific heat peaks at 980 at the solidus key of 1142, drops to 860 at 1172, and
            // then climbs slowly to 890 at 1400.
            m3.SpecificHeatCapacity.Append(25.0, 470.0);
            m3.SpecificHeatCapacity.Append(200.0, 535.0);
            m3.SpecificHeatCapacity.Append(400.0, 610.0);
            m3.SpecificHeatCapacity.Append(600.0, 705.0);
            m3.SpecificHeatCapacity.Append(800.0, 810.0);
            m3.SpecificHeatCapacity.Append(1000.0, 905.0);
            m3.SpecificHeatCapacity.Append(1142.0, 980.0);
            m3.SpecificHeatCapacity.Append(1172.0, 860.0);
            m3.SpecificHeatCapacity.Append(1200.0, 850.0);
            m3.SpecificHeatCapacity.Append(1300.0, 870.0);
            m3.SpecificHeatCapacity.Append(1400.0, 890.0);

            // The freezing range of this grade is 30 degrees, from 1142 to 1172. It starts at
            // 1300, 128 above the liquidus.
            m3.FractionSolid.Append(1142.0, 1.0);
            m3.FractionSolid.Append(1172.0, 0.0);
            m3.SolidusTemperature = 1142;
            m3.LiquidusTemperature = 1172;

            m3.InitialTemperature = 1300.0;
            m3.DefaultDiffusivity = 4d;
            m3.SpecificLatentHeat = 230;

            ICastingMaterial m4 = this.Analysis.CreateCastingMaterial();
            m4.Name = "EN-GJL-250";
            m4.Description = "Average values without specific spectral analysis or degree of saturation.";
            m4.Thumbnail = this.ThumbnailMaterial;
            m4.LinkParent(groupIronAlloys);

            m4.DiscretizationRank = 100L;

            // For EN-GJL-250, the grade-specific keys are 1144 and 1175. Conductivity runs about 2
            // lower than EN-GJL-200 at the low keys, starting at 50 instead of 52.
            m4.ThermalConductivity.Append(25.0, 50.0);
            m4.ThermalConductivity.Append(200.0, 45.8);
            m4.ThermalConductivity.Append(400.0, 41.2);
            m4.ThermalConductivity.Append(600.0, 36.5);
            m4.ThermalConductivity.Append(800.0, 32.8);
            m4.ThermalConductivity.Append(1000.0, 30.8);
            m4.ThermalConductivity.Append(1144.0, 30.0);
            m4.ThermalConductivity.Append(1175.0, 29.0);
            m4.ThermalConductivity.Append(1200.0, 28.8);
            m4.ThermalConductivity.Append(1300.0, 29.5);
            m4.ThermalConductivity.Append(1400.0, 30.5);
            // Density is 10 higher than EN-GJL-200 at each shared key, for example 7160 instead of
            // 7150 at 25, and drops by 125 across its own freezing range.
            m4.VolumetricMassDensity.Append(25.0, 7160.0);
            m4.VolumetricMassDensity.Append(200.0, 7118.0);
            m4.VolumetricMassDensity.Append(400.0, 7072.0);
            m4.VolumetricMassDensity.Append(600.0, 7026.0);
            m4.VolumetricMassDensity.Append(800.0, 6980.0);
            m4.VolumetricMassDensity.Append(1000.0, 6932.0);
            m4.VolumetricMassDensity.Append(1144.0, 6900.0);
            m4.VolumetricMassDensity.Append(1175.0, 6775.0);
            m4.VolumetricMassDensity.Append(1200.0, 6765.0);
            m4.VolumetricMassDensity.Append(1300.0, 6695.0);
            m4.VolumetricMassDensity.Append(1400.0, 6625.0);
            m4.SpecificHeatCapacity.Append(25.0, 470.0);
            m4.SpecificHeatCapacity.Append(200.0, 535.0);
            m4.SpecificHeatCapacity.Append(400.0, 610.0);
            m4.SpecificHeatCapacity.Append(600.0, 705.0);
            m4.SpecificHeatCapacity.Append(800.0, 810.0);
            m4.SpecificHeatCapacity.Append(1000.0, 910.0);
            m4.SpecificHeatCapacity.Append(1144.0, 985.0);
            m4.SpecificHeatCapacity.Append(1175.0, 865.0);
            m4.SpecificHeatCapacity.Append(1200.0, 855.0);
            m4.SpecificHeatCapacity.Append(1300.0, 875.0);
            m4.SpecificHeatCapacity.Append(1400.0, 895.0);

            // The freezing range runs from 1144 to 1175, 31 degrees, with latent heat set 5 above
            // EN-GJL-200.
            m4.FractionSolid.Append(1144.0, 1.0);
            m4.FractionSolid.Append(1175.0, 0.0);
            m4.SolidusTemperature = 1144;
            m4.LiquidusTemperature = 1175;

            m4.InitialTemperature = 1300.0;
            m4.DefaultDiffusivity = 4d;
            m4.SpecificLatentHeat = 235;

            ICastingMaterial m5 = this.Analysis.CreateCastingMaterial();
            m5.Name = "EN-GJL-300";
            m5.Description = "Average values without specific spectral analysis or degree of saturation.";
            m5.Thumbnail = this.ThumbnailMaterial;
            m5.LinkParent(groupIronAlloys);

            m5.DiscretizationRank = 100L;

            // For EN-GJL-300, the grade-specific keys are 1146 and 1178. Conductivity declines
            // from 47.5 to a minimum of 27.8 at 1200 before rising at 1300 and 1400.
            m5.ThermalConductivity.Append(25.0, 47.5);
            m5.ThermalConductivity.Append(200.0, 43.5);
            m5.ThermalConductivity.Append(400.0, 39.2);
            m5.ThermalConductivity.Append(600.0, 34.8);
            m5.ThermalConductivity.Append(800.0, 31.5);
            m5.ThermalConductivity.Append(1000.0, 29.8);
            m5.ThermalConductivity.Append(1146.0, 29.0);
            m5.ThermalConductivity.Append(1178.0, 28.0);
            m5.ThermalConductivity.Append(1200.0, 27.8);
            m5.ThermalConductivity.Append(1300.0, 28.5);
            m5.ThermalConductivity.Append(1400.0, 39.5);
            // Density drops by 135 across the freezing range (6920 to 6785), a little more than
            // the 125 of the neighbouring grades.
            m5.VolumetricMassDensity.Append(25.0, 7170.0);
            m5.VolumetricMassDensity.Append(200.0, 7128.0);
            m5.VolumetricMassDensity.Append(400.0, 7082.0);
            m5.VolumetricMassDensity.Append(600.0, 7036.0);
            m5.VolumetricMassDensity.Append(800.0, 6990.0);
            m5.VolumetricMassDensity.Append(1000.0, 6942.0);
            m5.VolumetricMassDensity.Append(1146.0, 6920.0);
            m5.VolumetricMassDensity.Append(1178.0, 6785.0);
            m5.VolumetricMassDensity.Append(1200.0, 6775.0);
            m5.VolumetricMassDensity.Append(1300.0, 6705.0);
            m5.VolumetricMassDensity.Append(1400.0, 6635.0);
            m5.SpecificHeatCapacity.Append(25.0, 470.0);
            m5.SpecificHeatCapacity.Append(200.0, 535.0);
            m5.SpecificHeatCapacity.Append(400.0, 610.0);
            m5.SpecificHeatCapacity.Append(600.0, 705.0);
            m5.SpecificHeatCapacity.Append(800.0, 815.0);
            m5.SpecificHeatCapacity.Append(1000.0, 915.0);
            m5.SpecificHeatCapacity.Append(1146.0, 990.0);
            m5.SpecificHeatCapacity.Append(1178.0, 870.0);
            m5.SpecificHeatCapacity.Append(1200.0, 860.0);
            m5.SpecificHeatCapacity.Append(1300.0, 880.0);
            m5.SpecificHeatCapacity.Append(1400.0, 900.0);

            // The freezing range runs from 1146 to 1178, 32 degrees wide.
            m5.FractionSolid.Append(1146.0, 1.0);
            m5.FractionSolid.Append(1178.0, 0.0);
            m5.SolidusTemperature = 1146;
            m5.LiquidusTemperature = 1178;

            m5.InitialTemperature = 1300.0;
            m5.DefaultDiffusivity = 4d;
            m5.SpecificLatentHeat = 240;

            ICastingMaterial m6 = this.Analysis.CreateCastingMaterial();
            m6.Name = "EN-GJS-400";
            m6.Description = "Average values without specific spectral analysis or degree of saturation.";
            m6.Thumbnail = this.ThumbnailMaterial;
            m6.LinkParent(groupIronAlloys);

            m6.DiscretizationRank = 100L;

            // For EN-GJS-400, conductivity settles at 29.0 from 800 through the solidus and
            // liquidus keys (1145 and 1176), and only moves again above 1200.
            m6.ThermalConductivity.Append(25.0, 37.5);
            m6.ThermalConductivity.Append(200.0, 35.5);
            m6.ThermalConductivity.Append(400.0, 33.2);
            m6.ThermalConductivity.Append(600.0, 31.8);
            m6.ThermalConductivity.Append(800.0, 29.0);
            m6.ThermalConductivity.Append(1000.0, 29.0);
            m6.ThermalConductivity.Append(1145.0, 29.0);
            m6.ThermalConductivity.Append(1176.0, 29.0);
            m6.ThermalConductivity.Append(1200.0, 29.8);
            m6.ThermalConductivity.Append(1300.0, 29.5);
            m6.ThermalConductivity.Append(1400.0, 30.5);
            m6.VolumetricMassDensity.Append(25.0, 7200.0);
            m6.VolumetricMassDensity.Append(200.0, 7158.0);
            m6.VolumetricMassDensity.Append(400.0, 7112.0);
            m6.VolumetricMassDensity.Append(600.0, 7066.0);
            m6.VolumetricMassDensity.Append(800.0, 7020.0);
            m6.VolumetricMassDensity.Append(1000.0, 6972.0);
            m6.VolumetricMassDensity.Append(1145.0, 6940.0);
            m6.VolumetricMassDensity.Append(1176.0, 6815.0);
            m6.VolumetricMassDensity.Append(1200.0, 6805.0);
            m6.VolumetricMassDensity.Append(1300.0, 6735.0);
            m6.VolumetricMassDensity.Append(1400.0, 6665.0);
            // These eleven specific-heat values are the same numbers as those of EN-GJL-300,
            // placed at keys that differ by one at the solidus and two at the liquidus.
            m6.SpecificHeatCapacity.Append(25.0, 470.0);
            m6.SpecificHeatCapacity.Append(200.0, 535.0);
            m6.SpecificHeatCapacity.Append(400.0, 610.0);
            m6.SpecificHeatCapacity.Append(600.0, 705.0);
            m6.SpecificHeatCapacity.Append(800.0, 815.0);
            m6.SpecificHeatCapacity.Append(1000.0, 915.0);
            m6.SpecificHeatCapacity.Append(1145.0, 990.0);
            m6.SpecificHeatCapacity.Append(1176.0, 870.0);
            m6.SpecificHeatCapacity.Append(1200.0, 860.0);
            m6.SpecificHeatCapacity.Append(1300.0, 880.0);
            m6.SpecificHeatCapacity.Append(1400.0, 900.0);

            // The freezing range runs from 1145 to 1176, 31 degrees wide, and starts from 1300,
            // 124 above the liquidus.
            m6.FractionSolid.Append(1145.0, 1.0);
            m6.FractionSolid.Append(1176.0, 0.0);
            m6.SolidusTemperature = 1145;
            m6.LiquidusTemperature = 1176;

            m6.InitialTemperature = 1300.0;
            m6.DefaultDiffusivity = 4d;
            m6.SpecificLatentHeat = 250;

            ICastingMaterial m7 = this.Analysis.CreateCastingMaterial();
            m7.Name = "EN-GJS-500";
            m7.Description = "Average values without specific spectral analysis or degree of saturation.";
            m7.Thumbnail = this.ThumbnailMaterial;
            m7.LinkParent(groupIronAlloys);

            m7.DiscretizationRank = 100L;

            // For EN-GJS-500, the grade-specific keys are 1147 and 1179. Conductivity bottoms out
            // at 28.0 at 1147 and then rises to 29.0 at 1179.
            m7.ThermalConductivity.Append(25.0, 36.0);
            m7.ThermalConductivity.Append(200.0, 33.8);
            m7.ThermalConductivity.Append(400.0, 31.8);
            m7.ThermalConductivity.Append(600.0, 30.0);
            m7.ThermalConductivity.Append(800.0, 28.8);
            m7.ThermalConductivity.Append(1000.0, 28.2);
            m7.ThermalConductivity.Append(1147.0, 28.0);
            m7.ThermalConductivity.Append(1179.0, 29.0);
            m7.ThermalConductivity.Append(1200.0, 29.0);
            m7.ThermalConductivity.Append(1300.0, 29.5);
            m7.ThermalConductivity.Append(1400.0, 30.5);
            // Density keeps the 125 drop between its two freezing-range keys (6950 to 6825) that
            // most grades here share.
            m7.VolumetricMassDensity.Append(25.0, 7210.0);
            m7.VolumetricMassDensity.Append(200.0, 7168.0);
            m7.VolumetricMassDensity.Append(400.0, 7122.0);
            m7.VolumetricMassDensity.Append(600.0, 7076.0);
            m7.VolumetricMassDensity.Append(800.0, 7030.0);
            m7.VolumetricMassDensity.Append(1000.0, 6982.0);
            m7.VolumetricMassDensity.Append(1147.0, 6950.0);
            m7.VolumetricMassDensity.Append(1179.0, 6825.0);
            m7.VolumetricMassDensity.Append(1200.0, 6815.0);
            m7.VolumetricMassDensity.Append(1300.0, 6745.0);
            m7.VolumetricMassDensity.Append(1400.0, 6675.0);
            m7.SpecificHeatCapacity.Append(25.0, 475.0);
            m7.SpecificHeatCapacity.Append(200.0, 540.0);
            m7.SpecificHeatCapacity.Append(400.0, 620.0);
            m7.SpecificHeatCapacity.Append(600.0, 715.0);
            m7.SpecificHeatCapacity.Append(800.0, 820.0);
            m7.SpecificHeatCapacity.Append(1000.0, 925.0);
            m7.SpecificHeatCapacity.Append(1147.0, 1000.0);
            m7.SpecificHeatCapacity.Append(1179.0, 880.0);
            m7.SpecificHeatCapacity.Append(1200.0, 870.0);
            m7.SpecificHeatCapacity.Append(1300.0, 890.0);
            m7.SpecificHeatCapacity.Append(1400.0, 910.0);

            // The FractionSolid points at 1147 and 1179 match the grade-specific keys used in the
            // three tables of this material.
            m7.FractionSolid.Append(1147.0, 1.0);
            m7.FractionSolid.Append(1179.0, 0.0);
            m7.SolidusTemperature = 1149;
            m7.LiquidusTemperature = 1179;

            m7.InitialTemperature = 1300.0;
            m7.DefaultDiffusivity = 4d;
            m7.SpecificLatentHeat = 255;

            ICastingMaterial m8 = this.Analysis.CreateCastingMaterial();
            m8.Name = "EN-GJS-600";
            m8.Description = "Average values without specific spectral analysis or degree of saturation.";
            m8.Thumbnail = this.ThumbnailMaterial;
            m8.LinkParent(groupIronAlloys);

            m8.DiscretizationRank = 100L;

            // For EN-GJS-600, the grade-specific keys are 1148 and 1182. Conductivity reaches its
            // lowest value, 27.2, at the solidus key.
            m8.ThermalConductivity.Append(25.0, 34.5);
            m8.ThermalConductivity.Append(200.0, 32.5);
            m8.ThermalConductivity.Append(400.0, 30.5);
            m8.ThermalConductivity.Append(600.0, 28.8);
            m8.ThermalConductivity.Append(800.0, 27.8);
            m8.ThermalConductivity.Append(1000.0, 27.3);
            m8.ThermalConductivity.Append(1148.0, 27.2);
            m8.ThermalConductivity.Append(1182.0, 28.5);
            m8.ThermalConductivity.Append(1200.0, 28.5);
            m8.ThermalConductivity.Append(1300.0, 29.0);
            m8.ThermalConductivity.Append(1400.0, 30.0);
            m8.VolumetricMassDensity.Append(25.0, 7220.0);
            m8.VolumetricMassDensity.Append(200.0, 7178.0);
            m8.VolumetricMassDensity.Append(400.0, 7132.0);
            m8.VolumetricMassDensity.Append(600.0, 7086.0);
            m8.VolumetricMassDensity.Append(800.0, 7040.0);
            m8.VolumetricMassDensity.Append(1000.0, 6992.0);
            m8.VolumetricMassDensity.Append(1148.0, 6960.0);
            m8.VolumetricMassDensity.Append(1182.0, 6835.0);
            m8.VolumetricMassDensity.Append(1200.0, 6825.0);
            m8.VolumetricMassDensity.Append(1300.0, 6755.0);
            m8.VolumetricMassDensity.Append(1400.0, 6685.0);
            // Specific heat rises to 1005 at 1148 and then drops by 120 to 885 at 1182. The same
            // 120 drop across the freezing range appears in all four EN-GJS grades.
            m8.SpecificHeatCapacity.Append(25.0, 480.0);
            m8.SpecificHeatCapacity.Append(200.0, 545.0);
            m8.SpecificHeatCapacity.Append(400.0, 625.0);
            m8.SpecificHeatCapacity.Append(600.0, 720.0);
            m8.SpecificHeatCapacity.Append(800.0, 825.0);
            m8.SpecificHeatCapacity.Append(1000.0, 930.0);
            m8.SpecificHeatCapacity.Append(1148.0, 1005.0);
            m8.SpecificHeatCapacity.Append(1182.0, 885.0);
            m8.SpecificHeatCapacity.Append(1200.0, 875.0);
            m8.SpecificHeatCapacity.Append(1300.0, 895.0);
            m8.SpecificHeatCapacity.Append(1400.0, 915.0);

            // The freezing range of 34 degrees, from 1148 to 1182, is wider than that of the lower
            // EN-GJS grades.
            m8.FractionSolid.Append(1148.0, 1.0);
            m8.FractionSolid.Append(1182.0, 0.0);
            m8.SolidusTemperature = 1148;
            m8.LiquidusTemperature = 1182;

            m8.InitialTemperature = 1300.0;
            m8.DefaultDiffusivity = 4d;
            m8.SpecificLatentHeat = 260;

            ICastingMaterial m9 = this.Analysis.CreateCastingMaterial();
            m9.Name = "EN-GJS-700";
            m9.Description = "Average values without specific spectral analysis or degree of saturation.";
            m9.Thumbnail = this.ThumbnailMaterial;
            m9.LinkParent(groupIronAlloys);

            m9.DiscretizationRank = 100L;

            // For EN-GJS-700, the grade-specific keys are 1150 and 1185. Conductivity flattens at
            // 26.5 from 1000 to 1150 and then rises to 28.0.
            m9.ThermalConductivity.Append(25.0, 33.0);
            m9.ThermalConductivity.Append(200.0, 31.2);
            m9.ThermalConductivity.Append(400.0, 29.2);
            m9.ThermalConductivity.Append(600.0, 27.6);
            m9.ThermalConductivity.Append(800.0, 26.8);
            m9.ThermalConductivity.Append(1000.0, 26.5);
            m9.ThermalConductivity.Append(1150.0, 26.5);
            m9.ThermalConductivity.Append(1185.0, 28.0);
            m9.ThermalConductivity.Append(1200.0, 28.0);
            m9.ThermalConductivity.Append(1300.0, 28.5);
            m9.ThermalConductivity.Append(1400.0, 29.5);
            m9.VolumetricMassDensity.Append(25.0, 7230.0);
            m9.VolumetricMassDensity.Append(200.0, 7188.0);
            m9.VolumetricMassDensity.Append(400.0, 7142.0);
            m9.VolumetricMassDensity.Append(600.0, 7096.0);
            m9.VolumetricMassDensity.Append(800.0, 7050.0);
            m9.VolumetricMassDensity.Append(1000.0, 7002.0);
            m9.VolumetricMassDensity.Append(1150.0, 6970.0);
            m9.VolumetricMassDensity.Append(1185.0, 6845.0);
            m9.VolumetricMassDensity.Append(1200.0, 6835.0);
            m9.VolumetricMassDensity.Append(1300.0, 6765.0);
            m9.VolumetricMassDensity.Append(1400.0, 6695.0);
            // Specific heat peaks at 1010 at the solidus key, the highest peak among the EN grades
            // here.
            m9.SpecificHeatCapacity.Append(25.0, 480.0);
            m9.SpecificHeatCapacity.Append(200.0, 545.0);
            m9.SpecificHeatCapacity.Append(400.0, 630.0);
            m9.SpecificHeatCapacity.Append(600.0, 725.0);
            m9.SpecificHeatCapacity.Append(800.0, 830.0);
            m9.SpecificHeatCapacity.Append(1000.0, 935.0);
            m9.SpecificHeatCapacity.Append(1150.0, 1010.0);
            m9.SpecificHeatCapacity.Append(1185.0, 890.0);
            m9.SpecificHeatCapacity.Append(1200.0, 880.0);
            m9.SpecificHeatCapacity.Append(1300.0, 900.0);
            m9.SpecificHeatCapacity.Append(1400.0, 920.0);

            // The freezing range of 35 degrees, from 1150 to 1185, is the widest among the EN
            // grades. The starting temperature of 1300 lies 115 above the liquidus.
            m9.FractionSolid.Append(1150.0, 1.0);
            m9.FractionSolid.Append(1185.0, 0.0);
            m9.SolidusTemperature = 1150;
            m9.LiquidusTemperature = 1185;

            m9.InitialTemperature = 1300.0;
            m9.DefaultDiffusivity = 4d;
            // Latent heat steps by 5 from grade to grade within each family: 230, 235 and 240 for
            // EN-GJL, and 250, 255, 260 and 265 for EN-GJS.
            m9.SpecificLatentHeat = 265;
        }

        private void CreateMagnesiumAlloys(IMaterialGroup groupMagnesiumAlloys)
        {
            ICastingMaterial m = this.Analysis.CreateCastingMaterial();
            m.Name = "AS41 MgAl4Si";
            m.Thumbnail = this.ThumbnailMaterial;
            m.LinkParent(groupMagnesiumAlloys);

            m.DiscretizationRank = 100L;

            // For AS41, the conductivity table starts at 20, rises from 70 to 100 at the solidus
            // of 450, falls to 80 at the liquidus of 620, and returns to 100 at 1000.
            m.ThermalConductivity.Append(20.0, 70.0);
            m.ThermalConductivity.Append(450.0, 100.0);
            m.ThermalConductivity.Append(620.0, 80.0);
            m.ThermalConductivity.Append(1000.0, 100.0);
            // The density table has a point at 600 inside the freezing range, and the 30 drop from
            // 600 to 620 is steeper per degree than the 60 lost between 25 and 450.
            m.VolumetricMassDensity.Append(25.0, 1770.0);
            m.VolumetricMassDensity.Append(450.0, 1710.0);
            m.VolumetricMassDensity.Append(600.0, 1680.0);
            m.VolumetricMassDensity.Append(620.0, 1650.0);
            m.VolumetricMassDensity.Append(800.0, 1630.0);
            // Specific heat rises to 1270 at 245 and then falls to 1115 at 250. This 155 drop
            // within 5 degrees is the sharpest step in the table and lies well below the solidus;
            // the two close keys are what make it a step rather than a slope.
            m.SpecificHeatCapacity.Append(25.0, 1020.0);
            m.SpecificHeatCapacity.Append(245.0, 1270.0);
            m.SpecificHeatCapacity.Append(250.0, 1115.0);
            m.SpecificHeatCapacity.Append(450.0, 1260.0);
            m.SpecificHeatCapacity.Append(620.0, 1360.0);
            m.SpecificHeatCapacity.Append(700.0, 1395.0);

            // The freezing range of 170 degrees runs from 450 to 620. The starting temperature of
            // 640 lies only 20 above the liquidus, one of the two smallest margins in the class.
            m.FractionSolid.Append(450.0, 1.0);
            m.FractionSolid.Append(620.0, 0.0);
            m.SolidusTemperature = 450.0;
            m.LiquidusTemperature = 620.0;

            m.InitialTemperature = 640.0;
            m.DefaultDiffusivity = 35.65;
            m.SpecificLatentHeat = 350;
        }

        /// <summary>
        /// Adds four steel casting materials. They range from one-point tables (GE200) to tables
        /// with more than twenty keys (manganese steel).
        /// </summary>
        private void CreateSteelAlloys(IMaterialGroup groupSteelAlloys)
        {
            ICastingMaterial m = this.Analysis.CreateCastingMaterial();
            m.Name = "GE200 1.0420";
            m.Thumbnail = this.ThumbnailMaterial;
            m.LinkParent(groupSteelAlloys);

            m.DiscretizationRank = 100L;

            // For GE200, each table holds a single point at 25, so its property data do not vary
            // with temperature, while FractionSolid still spans the 40 degrees from 1430 to 1470.
            m.ThermalConductivity.Append(25.0, 53.0);
            m.VolumetricMassDensity.Append(25.0, 7900.0);
            m.SpecificHeatCapacity.Append(25.0, 470.0);

            m.FractionSolid.Append(1430.0, 1.0);
            m.FractionSolid.Append(1470.0, 0.0);
            m.SolidusTemperature = 1430.0;
            m.LiquidusTemperature = 1470.0;

            // The starting temperature of 1550 is 80 above the liquidus.
            m.InitialTemperature = 1550.0;
            m.DefaultDiffusivity = 5.92;
            m.SpecificLatentHeat = 250;

            ICastingMaterial m1 = this.Analysis.CreateCastingMaterial();
            m1.Name = "Manganese Steel";
            m1.Description = "Austenitic manganese steel (Hadfield-type steel, typically 1.0–1.4% C and 12–15% Mn)";
            m1.Thumbnail = this.ThumbnailMaterial;
            m1.LinkParent(groupSteelAlloys);

            m1.DiscretizationRank = 100L;

            // For the manganese steel, conductivity keys step by 100 up to 1300 and then more
            // closely around the freezing range (1380 to 1500). It rises almost evenly from 13 to
            // 35 over the full span up to 1700.
            m1.ThermalConductivity.Append(25.0, 13.0);
            m1.ThermalConductivity.Append(100.0, 15.0);
            m1.ThermalConductivity.Append(200.0, 16.0);
            m1.ThermalConductivity.Append(300.0, 18.0);
            m1.ThermalConductivity.Append(400.0, 19.0);
            m1.ThermalConductivity.Append(500.0, 21.0);
            m1.ThermalConductivity.Append(600.0, 22.0);
            m1.ThermalConductivity.Append(700.0, 23.0);
            m1.ThermalConductivity.Append(800.0, 23.0);
            m1.ThermalConductivity.Append(900.0, 25.0);
            m1.ThermalConductivity.Append(1000.0, 26.0);
            m1.ThermalConductivity.Append(1100.0, 26.0);
            m1.ThermalConductivity.Append(1200.0, 27.0);
            m1.ThermalConductivity.Append(1300.0, 27.0);
            m1.ThermalConductivity.Append(1380.0, 28.0);
            m1.ThermalConductivity.Append(1400.0, 28.0);
            m1.ThermalConductivity.Append(1425.0, 28.5);
            m1.ThermalConductivity.Append(1450.0, 29.0);
            m1.ThermalConductivity.Append(1475.0, 29.5);
            m1.ThermalConductivity.Append(1500.0, 30.0);
            m1.ThermalConductivity.Append(1600.0, 33.0);
            m1.ThermalConductivity.Append(1700.0, 35.0);
            // Density falls slowly, by about 20 to 45 per 100 degrees, up to 1400, and then by
            // about 87 to 88 per 25 to 30 degrees between 1400 and 1500, where the keys are
            // closely spaced.
            m1.VolumetricMassDensity.Append(25.0, 7850.0);
            m1.VolumetricMassDensity.Append(100.0, 7837.0);
            m1.VolumetricMassDensity.Append(200.0, 7820.0);
            m1.VolumetricMassDensity.Append(300.0, 7800.0);
            m1.VolumetricMassDensity.Append(400.0, 7780.0);
            m1.VolumetricMassDensity.Append(500.0, 7760.0);
            m1.VolumetricMassDensity.Append(600.0, 7740.0);
            m1.VolumetricMassDensity.Append(700.0, 7715.0);
            m1.VolumetricMassDensity.Append(800.0, 7690.0);
            m1.VolumetricMassDensity.Append(900.0, 7660.0);
            m1.VolumetricMassDensity.Append(1000.0, 7630.0);
            m1.VolumetricMassDensity.Append(1100.0, 7585.0);
            m1.VolumetricMassDensity.Append(1200.0, 7540.0);
            m1.VolumetricMassDensity.Append(1300.0, 7495.0);
            m1.VolumetricMassDensity.Append(1380.0, 7461.0);
            m1.VolumetricMassDensity.Append(1400.0, 7450.0);
            m1.VolumetricMassDensity.Append(1425.0, 7363.0);
            m1.VolumetricMassDensity.Append(1450.0, 7275.0);
            m1.VolumetricMassDensity.Append(1480.0, 7187.0);
            m1.VolumetricMassDensity.Append(1500.0, 7100.0);
            m1.VolumetricMassDensity.Append(1600.0, 7000.0);
            m1.VolumetricMassDensity.Append(1700.0, 6900.0);
            // Specific heat rises to 696 at 600, dips to 652 at 800, and climbs again from there
            // to 900 at 1700.
            m1.SpecificHeatCapacity.Append(25.0, 520.0);
            m1.SpecificHeatCapacity.Append(100.0, 542.0);
            m1.SpecificHeatCapacity.Append(200.0, 570.0);
            m1.SpecificHeatCapacity.Append(300.0, 589.0);
            m1.SpecificHeatCapacity.Append(400.0, 610.0);
            m1.SpecificHeatCapacity.Append(500.0, 663.0);
            m1.SpecificHeatCapacity.Append(600.0, 696.0);
            m1.SpecificHeatCapacity.Append(700.0, 669.0);
            m1.SpecificHeatCapacity.Append(800.0, 652.0);
            m1.SpecificHeatCapacity.Append(900.0, 656.0);
            m1.SpecificHeatCapacity.Append(1000.0, 678.0);
            m1.SpecificHeatCapacity.Append(1100.0, 696.0);
            m1.SpecificHeatCapacity.Append(1200.0, 714.0);
            m1.SpecificHeatCapacity.Append(1300.0, 732.0);
            m1.SpecificHeatCapacity.Append(1380.0, 746.0);
            m1.SpecificHeatCapacity.Append(1400.0, 750.0);
            m1.SpecificHeatCapacity.Append(1425.0, 775.0);
            m1.SpecificHeatCapacity.Append(1480.0, 825.0);
            m1.SpecificHeatCapacity.Append(1500.0, 850.0);
            m1.SpecificHeatCapacity.Append(1600.0, 875.0);
            m1.SpecificHeatCapacity.Append(1700.0, 900.0);

            // The freezing range of 100 degrees runs from 1380 to 1480. The starting temperature
            // of 1530 lies 50 above the liquidus.
            m1.FractionSolid.Append(1380.0, 1.0);
            m1.FractionSolid.Append(1480.0, 0.0);
            m1.SolidusTemperature = 1380;
            m1.LiquidusTemperature = 1480;

            m1.InitialTemperature = 1530;
            m1.DefaultDiffusivity = 5.05;
            m1.SpecificLatentHeat = 260;

            ICastingMaterial m2 = this.Analysis.CreateCastingMaterial();
            m2.Name = "Alloyed Steel";
            m2.Description = "alloy steels up to 0.7% C, 3% Cr, 3% Ni";
            m2.Thumbnail = this.ThumbnailMaterial;
            m2.LinkParent(groupSteelAlloys);

            m2.DiscretizationRank = 100L;

            m2.ThermalConductivity.Append(25.0, 40.0);
            m2.ThermalConductivity.Append(600.0, 32.5);
            m2.ThermalConductivity.Append(800.0, 22.5);
            m2.ThermalConductivity.Append(750.0, 28.0);
            m2.ThermalConductivity.Append(900.0, 26.5);
            m2.ThermalConductivity.Append(1200.0, 30.0);
            m2.ThermalConductivity.Append(1400.0, 31.5);
            m2.ThermalConductivity.Append(1440.0, 32.0);
            m2.ThermalConductivity.Append(1550.0, 22.0);
            // For the alloyed steel, density falls by 380 between 1440 and 1500 (7390 to 7010),
            // across the freezing range, and by only 10 more up to 1550.
            m2.VolumetricMassDensity.Append(25.0, 7825.0);
            m2.VolumetricMassDensity.Append(600.0, 7625.0);
            m2.VolumetricMassDensity.Append(750.0, 7600.0);
            m2.VolumetricMassDensity.Append(1000.0, 7550.0);
            m2.VolumetricMassDensity.Append(1200.0, 7450.0);
            m2.VolumetricMassDensity.Append(1400.0, 7400.0);
            m2.VolumetricMassDensity.Append(1440.0, 7390.0);
            m2.VolumetricMassDensity.Append(1500.0, 7010.0);
            m2.VolumetricMassDensity.Append(1550.0, 7000.0);
            m2.SpecificHeatCapacity.Append(25.0, 470.0);
            m2.SpecificHeatCapacity.Append(600.0, 575.0);
            m2.SpecificHeatCapacity.Append(800.0, 1500.0);
            m2.SpecificHeatCapacity.Append(750.0, 1200.0);
            m2.SpecificHeatCapacity.Append(900.0, 780.0);
            m2.SpecificHeatCapacity.Append(1000.0, 675.0);
            m2.SpecificHeatCapacity.Append(1200.0, 740.0);
            m2.SpecificHeatCapacity.Append(1400.0, 775.0);
            m2.SpecificHeatCapacity.Append(1440.0, 790.0);
            m2.SpecificHeatCapacity.Append(1550.0, 820.0);

            m2.FractionSolid.Append(1500.0, 0.0);
            m2.FractionSolid.Append(1440.0, 1.0);
            m2.SolidusTemperature = 1440.0;
            m2.LiquidusTemperature = 1500.0;

            // The starting temperature of 1550 lies 50 above the liquidus and equals the last key
            // of the conductivity, density and specific-heat tables.
            m2.InitialTemperature = 1550;
            m2.DefaultDiffusivity = 5d;
            m2.SpecificLatentHeat = 260;

            ICastingMaterial m3 = this.Analysis.CreateCastingMaterial();
            m3.Name = "Stainless Steel 1.4301";
            m3.Description = "Most common Stainless Steel";
            m3.Thumbnail = this.ThumbnailMaterial;
            m3.LinkParent(groupSteelAlloys);

            m3.DiscretizationRank = 100L;

            // For stainless steel 1.4301, conductivity holds at 16.2 up to 100, rises to 28 at the
            // solidus of 1415, then falls to 22 at the liquidus of 1455 and stays there.
            m3.ThermalConductivity.Append(25.0, 16.2);
            m3.ThermalConductivity.Append(100.0, 16.2);
            m3.ThermalConductivity.Append(500.0, 21.5);
            m3.ThermalConductivity.Append(900.0, 26.0);
            m3.ThermalConductivity.Append(1200.0, 27.5);
            m3.ThermalConductivity.Append(1415.0, 28.0);
            m3.ThermalConductivity.Append(1455.0, 22.0);
            m3.ThermalConductivity.Append(1550.0, 22.0);
            // Density loses 380 across the 40-degree freezing range (7330 to 6950), the same drop
            // as the alloyed steel over 60 degrees.
            m3.VolumetricMassDensity.Append(25.0, 7930.0);
            m3.VolumetricMassDensity.Append(100.0, 7900.0);
            m3.VolumetricMassDensity.Append(500.0, 7700.0);
            m3.VolumetricMassDensity.Append(900.0, 7500.0);
            m3.VolumetricMassDensity.Append(1200.0, 7370.0);
            m3.VolumetricMassDensity.Append(1415.0, 7330.0);
            m3.VolumetricMassDensity.Append(1455.0, 6950.0);
            m3.VolumetricMassDensity.Append(1550.0, 6930.0);
            // Specific heat is flat at 500 up to 100, rises to 820 at the liquidus, and stays at
            // 820 up to 1550.
            m3.SpecificHeatCapacity.Append(25.0, 500.0);
            m3.SpecificHeatCapacity.Append(100.0, 500.0);
            m3.SpecificHeatCapacity.Append(500.0, 540.0);
            m3.SpecificHeatCapacity.Append(900.0, 600.0);
            m3.SpecificHeatCapacity.Append(1200.0, 680.0);
            m3.SpecificHeatCapacity.Append(1415.0, 790.0);
            m3.SpecificHeatCapacity.Append(1455.0, 820.0);
            m3.SpecificHeatCapacity.Append(1550.0, 820.0);

            m3.FractionSolid.Append(1455.0, 0.0);
            m3.FractionSolid.Append(1415.0, 1.0);
            m3.SolidusTemperature = 1415.0;
            m3.LiquidusTemperature = 1455.0;

            // The starting temperature of 1500 lies 45 above the liquidus of 1455.
            m3.InitialTemperature = 1500;
            m3.DefaultDiffusivity = 4d;
            m3.SpecificLatentHeat = 270;
        }

        private void CreateTitaniumAlloys(IMaterialGroup groupTitaniumAlloys)
        {
            ICastingMaterial m = this.Analysis.CreateCastingMaterial();
            m.Name = "TiAl6V4";
            m.Thumbnail = this.ThumbnailMaterial;
            m.LinkParent(groupTitaniumAlloys);

            m.DiscretizationRank = 100L;

            // For TiAl6V4, conductivity rises from 7 to 22.7 at 995 and drops to 19.3 at 1100. It
            // then jumps from 25.8 at the solidus of 1600 to 83.5 at the liquidus of 1650 and
            // stays there up to 2000.
            m.ThermalConductivity.Append(25.0, 7.0);
            m.ThermalConductivity.Append(205.0, 8.75);
            m.ThermalConductivity.Append(500.0, 12.6);
            m.ThermalConductivity.Append(995.0, 22.7);
            m.ThermalConductivity.Append(1100.0, 19.3);
            m.ThermalConductivity.Append(1200.0, 21.0);
            m.ThermalConductivity.Append(1600.0, 25.8);
            m.ThermalConductivity.Append(1650.0, 83.5);
            m.ThermalConductivity.Append(2000.0, 83.5);
            // Density drops by 312 across the freezing range (4198 to 3886), against 222 over the
            // 1575 degrees before it.
            m.VolumetricMassDensity.Append(25.0, 4420.0);
            m.VolumetricMassDensity.Append(205.0, 4395.0);
            m.VolumetricMassDensity.Append(500.0, 4350.0);
            m.VolumetricMassDensity.Append(995.0, 4282.0);
            m.VolumetricMassDensity.Append(1100.0, 4267.0);
            m.VolumetricMassDensity.Append(1200.0, 4252.0);
            m.VolumetricMassDensity.Append(1600.0, 4198.0);
            m.VolumetricMassDensity.Append(1650.0, 3886.0);
            m.VolumetricMassDensity.Append(2000.0, 3818.0);
            // Specific heat peaks at 753 at 995, falls to 641 at 1100, rises again to 831 at the
            // liquidus, and is flat from there to 2000. The table keys match those of the other
            // two tables of this material.
            m.SpecificHeatCapacity.Append(25.0, 546.0);
            m.SpecificHeatCapacity.Append(205.0, 584.0);
            m.SpecificHeatCapacity.Append(500.0, 651.0);
            m.SpecificHeatCapacity.Append(995.0, 753.0);
            m.SpecificHeatCapacity.Append(1100.0, 641.0);
            m.SpecificHeatCapacity.Append(1200.0, 660.0);
            m.SpecificHeatCapacity.Append(1600.0, 732.0);
            m.SpecificHeatCapacity.Append(1650.0, 831.0);
            m.SpecificHeatCapacity.Append(2000.0, 831.0);

            m.FractionSolid.Append(1600.0, 1.0);
            m.FractionSolid.Append(1650.0, 0.0);
            m.SolidusTemperature = 1600.0;
            m.LiquidusTemperature = 1650.0;

            // The starting temperature of 1750 lies 100 above the liquidus of 1650.
            m.InitialTemperature = 1750.0;
            m.DefaultDiffusivity = 2.839;
            m.SpecificLatentHeat = 365;
        }

        private void CreateZincAlloys(IMaterialGroup groupZincAlloys)
        {
            ICastingMaterial m = this.Analysis.CreateCastingMaterial();
            m.Name = "Zamak410 ZnAl4Cu1";
            m.Thumbnail = this.ThumbnailMaterial;
            m.LinkParent(groupZincAlloys);

            m.DiscretizationRank = 100L;

            // For Zamak410, each property table has one point at 25, like GE200, so only
            // FractionSolid changes with temperature.
            m.ThermalConductivity.Append(25.0, 110.0);
            m.VolumetricMassDensity.Append(25.0, 6700.0);
            m.SpecificHeatCapacity.Append(25.0, 420.0);

            // The freezing range of 3 degrees, from 380 to 383, is the narrowest in the class. The
            // starting temperature of 400 lies only 17 above the liquidus.
            m.FractionSolid.Append(380.0, 1.0);
            m.FractionSolid.Append(383.0, 0.0);
            m.SolidusTemperature = 380.0;
            m.LiquidusTemperature = 383.0;

            m.InitialTemperature = 400.0;
            m.DefaultDiffusivity = 39.09;
            // The latent heat of 110 is the lowest of any casting material here.
            m.SpecificLatentHeat = 110;
        }

        /// <summary>
        /// Adds five molding sands. All of them use DiscretizationRank 0 and start at 25, and each
        /// table is keyed by temperature like the casting tables.
        /// </summary>
        private void CreateMoldingSands(IMaterialGroup groupMoldingSands)
        {
            IMoldingMaterial m1 = this.Analysis.CreateMoldingMaterial();
            m1.Name = "Quartz Sand";
            m1.Thumbnail = this.ThumbnailMaterial;
            m1.LinkParent(groupMoldingSands);

            m1.DiscretizationRank = 0L;

            // For quartz sand, the conductivity table starts at 20, while the density and
            // specific-heat tables start at 50. Conductivity falls to 0.70 between 400 and 600 and
            // then rises again above 700.
            m1.ThermalConductivity.Append(20.0, 0.9);
            m1.ThermalConductivity.Append(100.0, 0.82);
            m1.ThermalConductivity.Append(200.0, 0.78);
            m1.ThermalConductivity.Append(300.0, 0.74);
            m1.ThermalConductivity.Append(400.0, 0.70);
            m1.ThermalConductivity.Append(500.0, 0.70);
            m1.ThermalConductivity.Append(600.0, 0.70);
            m1.ThermalConductivity.Append(700.0, 0.71);
            m1.ThermalConductivity.Append(800.0, 0.76);
            m1.ThermalConductivity.Append(1100.0, 1.00);
            m1.ThermalConductivity.Append(1500.0, 1.50); // Increasing trend beyond transformation
            // Density dips to 1764 at 800 and rises again to 1832 at 1100, so it does not fall
            // steadily with temperature.
            m1.VolumetricMassDensity.Append(50.0, 1889.0);
            m1.VolumetricMassDensity.Append(100.0, 1891.0);
            m1.VolumetricMassDensity.Append(200.0, 1890.0);
            m1.VolumetricMassDensity.Append(400.0, 1818.0);
            m1.VolumetricMassDensity.Append(600.0, 1805.0);
            m1.VolumetricMassDensity.Append(800.0, 1764.0);
            m1.VolumetricMassDensity.Append(1100.0, 1832.0);
            m1.VolumetricMassDensity.Append(1500.0, 1800.0);
            m1.SpecificHeatCapacity.Append(50d, 810d);
            m1.SpecificHeatCapacity.Append(100.0, 865.0);
            m1.SpecificHeatCapacity.Append(200.0, 950.0);
            m1.SpecificHeatCapacity.Append(400.0, 1100.0);
            m1.SpecificHeatCapacity.Append(500.0, 1250.0);
            // The point at 573 creates a narrow peak: 2150 between 1250 at 500 and 1150 at 600.
            // With straight lines between points, 536.5 would read 1700, halfway up the rising
            // side. Removing or moving this single point changes the whole peak.
            m1.SpecificHeatCapacity.Append(573.0, 2150.0);
            m1.SpecificHeatCapacity.Append(600.0, 1150.0);
            m1.SpecificHeatCapacity.Append(700.0, 1160.0);
            m1.SpecificHeatCapacity.Append(800.0, 1180.0);
            m1.SpecificHeatCapacity.Append(900.0, 1250.0);
            m1.SpecificHeatCapacity.Append(1000.0, 1200.0);
            m1.SpecificHeatCapacity.Append(1100.0, 1390.0);
            m1.SpecificHeatCapacity.Append(1160.0, 1420.0);
            m1.SpecificHeatCapacity.Append(1500.0, 1420.0);

            m1.InitialTemperature = 25d;
            m1.DefaultDiffusivity = 1.951;

            IMoldingMaterial m2 = this.Analysis.CreateMoldingMaterial();
            m2.Name = "Green Sand";
            m2.Thumbnail = this.ThumbnailMaterial;
            m2.LinkParent(groupMoldingSands);

            m2.DiscretizationRank = 0L;

            // For green sand, conductivity falls from 0.55 to 0.35 by 900, stays there at 1000,
            // and rises to 0.65 at 1500.
            m2.ThermalConductivity.Append(25.0, 0.55);
            m2.ThermalConductivity.Append(100.0, 0.55);
            m2.ThermalConductivity.Append(200.0, 0.54);
            m2.ThermalConductivity.Append(300.0, 0.51);
            m2.ThermalConductivity.Append(400.0, 0.48);
            m2.ThermalConductivity.Append(500.0, 0.45);
            m2.ThermalConductivity.Append(600.0, 0.42);
            m2.ThermalConductivity.Append(700.0, 0.39);
            m2.ThermalConductivity.Append(800.0, 0.36);
            m2.ThermalConductivity.Append(900.0, 0.35);
            m2.ThermalConductivity.Append(1000.0, 0.35);
            m2.ThermalConductivity.Append(1100.0, 0.40);
            m2.ThermalConductivity.Append(1500.0, 0.65); // Rising after fusion
            m2.VolumetricMassDensity.Append(25.0, 1400.0);
            m2.VolumetricMassDensity.Append(100.0, 1392.0);
            m2.VolumetricMassDensity.Append(200.0, 1380.0);
            m2.VolumetricMassDensity.Append(300.0, 1367.0);
            m2.VolumetricMassDensity.Append(400.0, 1363.0);
            m2.VolumetricMassDensity.Append(500.0, 1358.0);
            m2.VolumetricMassDensity.Append(600.0, 1352.0);
            m2.VolumetricMassDensity.Append(700.0, 1348.0);
            m2.VolumetricMassDensity.Append(800.0, 1345.0);
            m2.VolumetricMassDensity.Append(900.0, 1342.0);
            m2.VolumetricMassDensity.Append(1000.0, 1339.0);
            m2.VolumetricMassDensity.Append(1500.0, 1300.0);
            // Specific heat rises by about 41 per 100 degrees from 100 to 1000 (953 up to 1321)
            // and then stays almost flat at 1320 up to 1500.
            m2.SpecificHeatCapacity.Append(25.0, 940.0);
            m2.SpecificHeatCapacity.Append(100.0, 953.0);
            m2.SpecificHeatCapacity.Append(200.0, 994.0);
            m2.SpecificHeatCapacity.Append(300.0, 1035.0);
            m2.SpecificHeatCapacity.Append(400.0, 1076.0);
            m2.SpecificHeatCapacity.Append(500.0, 1117.0);
            m2.SpecificHeatCapacity.Append(600.0, 1157.0);
            m2.SpecificHeatCapacity.Append(700.0, 1198.0);
            m2.SpecificHeatCapacity.Append(800.0, 1239.0);
            m2.SpecificHeatCapacity.Append(900.0, 1280.0);
            m2.SpecificHeatCapacity.Append(1000.0, 1321.0);
            m2.SpecificHeatCapacity.Append(1500.0, 1320.0);

            m2.InitialTemperature = 25d;
            // Green sand has the lowest DefaultDiffusivity of the five sands (0.4247), close to
            // the 0.4236 of the Cold-Box core sand.
            m2.DefaultDiffusivity = 0.4247;

            IMoldingMaterial m3 = this.Analysis.CreateMoldingMaterial();
            m3.Name = "Furan Sand";
            m3.Thumbnail = this.ThumbnailMaterial;
            m3.LinkParent(groupMoldingSands);

            m3.DiscretizationRank = 0L;

            // For furan sand, conductivity uses the same key temperatures and values as quartz
            // sand at 400, 700, 1100 and 1500 (0.7, 0.7, 1.0 and 1.5), with fewer points in
            // between.
            m3.ThermalConductivity.Append(25.0, 0.9);
            m3.ThermalConductivity.Append(400.0, 0.7);
            m3.ThermalConductivity.Append(700.0, 0.7);
            m3.ThermalConductivity.Append(1100.0, 1.0);
            m3.ThermalConductivity.Append(1500.0, 1.5);
            m3.VolumetricMassDensity.Append(25.0, 1500.0);
            m3.VolumetricMassDensity.Append(400.0, 1480.0);
            m3.VolumetricMassDensity.Append(700.0, 1475.0);
            m3.VolumetricMassDensity.Append(1000.0, 1472.0);
            m3.VolumetricMassDensity.Append(1500.0, 1465.0);
            // Specific heat rises from 740 to 1170 by 400 and then stays nearly flat up to 1200 at
            // 1500.
            m3.SpecificHeatCapacity.Append(25.0, 740.0);
            m3.SpecificHeatCapacity.Append(400.0, 1170.0);
            m3.SpecificHeatCapacity.Append(700.0, 1170.0);
            m3.SpecificHeatCapacity.Append(1100.0, 1180.0);
            m3.SpecificHeatCapacity.Append(1500.0, 1200.0);

            m3.InitialTemperature = 25d;
            m3.DefaultDiffusivity = 0.8053;

            IMoldingMaterial m4 = this.Analysis.CreateMoldingMaterial();
            m4.Name = "Chromite Sand";
            m4.Description = "~46% Cr₂O₃, FeO, MgO, Al₂O₃";
            m4.Thumbnail = this.ThumbnailMaterial;
            m4.LinkParent(groupMoldingSands);

            m4.DiscretizationRank = 0L;

            // For chromite sand, all three tables share the keys 25, 400, 800, 1200 and 1600.
            // Conductivity falls steadily from 2.25 to 1.35, unlike quartz and furan, which rise
            // above 1100.
            m4.ThermalConductivity.Append(25.0, 2.25);
            m4.ThermalConductivity.Append(400.0, 2.00);
            m4.ThermalConductivity.Append(800.0, 1.75);
            m4.ThermalConductivity.Append(1200.0, 1.55);
            m4.ThermalConductivity.Append(1600.0, 1.35);
            // At 4500 at 25, chromite is the densest of the five sands, and it loses 434 by 1600.
            m4.VolumetricMassDensity.Append(25.0, 4500.0);
            m4.VolumetricMassDensity.Append(400.0, 4473.0);
            m4.VolumetricMassDensity.Append(800.0, 4380.0);
            m4.VolumetricMassDensity.Append(1200.0, 4239.0);
            m4.VolumetricMassDensity.Append(1600.0, 4066.0);
            m4.SpecificHeatCapacity.Append(25.0, 825.0);
            m4.SpecificHeatCapacity.Append(400.0, 925.0);
            m4.SpecificHeatCapacity.Append(800.0, 1025.0);
            m4.SpecificHeatCapacity.Append(1200.0, 1125.0);
            m4.SpecificHeatCapacity.Append(1600.0, 1175.0);

            m4.InitialTemperature = 25d;
            m4.DefaultDiffusivity = 0.42; // mm²/s

            IMoldingMaterial m5 = this.Analysis.CreateMoldingMaterial();
            m5.Name = "Olivine Sand";
            m5.Description = "~40–48% MgO, 39–42% SiO₂, 8–12% Fe₂O₃";
            m5.Thumbnail = this.ThumbnailMaterial;
            m5.LinkParent(groupMoldingSands);

            m5.DiscretizationRank = 0L;

            // For olivine sand, the tables use the same five keys as chromite. Conductivity falls
            // from 2.0 to 1.0 over that range.
            m5.ThermalConductivity.Append(25.0, 2.0);
            m5.ThermalConductivity.Append(400.0, 1.65);
            m5.ThermalConductivity.Append(800.0, 1.35);
            m5.ThermalConductivity.Append(1200.0, 1.10);
            m5.ThermalConductivity.Append(1600.0, 1.00);
            // Density falls from 3300 to 3076 by 1600, while specific heat shares chromite's
            // values of 1025, 1125 and 1175 at the three highest keys.
            m5.VolumetricMassDensity.Append(25.0, 3300.0);
            m5.VolumetricMassDensity.Append(400.0, 3275.0);
            m5.VolumetricMassDensity.Append(800.0, 3222.0);
            m5.VolumetricMassDensity.Append(1200.0, 3150.0);
            m5.VolumetricMassDensity.Append(1600.0, 3076.0);
            m5.SpecificHeatCapacity.Append(25.0, 860.0);
            m5.SpecificHeatCapacity.Append(400.0, 940.0);
            m5.SpecificHeatCapacity.Append(800.0, 1025.0);
            m5.SpecificHeatCapacity.Append(1200.0, 1125.0);
            m5.SpecificHeatCapacity.Append(1600.0, 1175.0);

            m5.InitialTemperature = 25d;
            m5.DefaultDiffusivity = 0.44;
        }

        private void CreateCoreSands(IMaterialGroup groupCoreSands)
        {
            // Adds one core sand, Cold-Box, with DiscretizationRank 25, the same value as the
            // exothermic compound.
            IMoldingMaterial m1 = this.Analysis.CreateMoldingMaterial();
            m1.Name = "Cold-Box";
            m1.Thumbnail = this.ThumbnailMaterial;
            m1.LinkParent(groupCoreSands);

            m1.DiscretizationRank = 25L;

            // Conductivity dips from 0.65 to 0.5 at 600 and then rises to 1.8 at 1500, the highest
            // end value among the sand-like materials here.
            m1.ThermalConductivity.Append(25.0, 0.65);
            m1.ThermalConductivity.Append(600.0, 0.5);
            m1.ThermalConductivity.Append(1100.0, 0.7);
            m1.ThermalConductivity.Append(1500.0, 1.8);
            m1.VolumetricMassDensity.Append(25.0, 1550.0);
            m1.VolumetricMassDensity.Append(600.0, 1520.0);
            m1.VolumetricMassDensity.Append(1100.0, 1490.0);
            m1.VolumetricMassDensity.Append(1500.0, 1465.0);
            // Specific heat rises to 1190 at 572 and drops to 1120 at 574. This 70 step across 2
            // degrees makes the table nearly discontinuous there, and the table ends at 1000 while
            // the other two reach 1500.
            m1.SpecificHeatCapacity.Append(25.0, 750.0);
            m1.SpecificHeatCapacity.Append(572.0, 1190.0);
            m1.SpecificHeatCapacity.Append(574.0, 1120.0);
            m1.SpecificHeatCapacity.Append(1000.0, 1170.0);

            m1.InitialTemperature = 25.0;
            m1.DefaultDiffusivity = 0.4236;
        }

        /// <summary>
        /// Adds two tool steels as molding materials. Both pass the integer literal 0 for
        /// DiscretizationRank and start at 25.
        /// </summary>
        private void CreateToolSteels(IMaterialGroup groupToolSteels)
        {
            IMoldingMaterial m1 = this.Analysis.CreateMoldingMaterial();
            m1.Name = "1.1730";
            m1.Thumbnail = this.ThumbnailMaterial;
            m1.LinkParent(groupToolSteels);

            m1.DiscretizationRank = 0;

            // For 1.1730, conductivity peaks at 28.5 at 300 and then declines to 26 at 700. The
            // density table holds only two points, 7850 and 7640.
            m1.ThermalConductivity.Append(25.0, 25.0);
            m1.ThermalConductivity.Append(300.0, 28.5);
            m1.ThermalConductivity.Append(500.0, 28.0);
            m1.ThermalConductivity.Append(700.0, 26.0);
            m1.VolumetricMassDensity.Append(25.0, 7850.0);
            m1.VolumetricMassDensity.Append(700.0, 7640.0);
            // Specific heat rises to 775 at 600 and drops by 195 to 580 at 630, then reaches 590
            // at 700. The step depends entirely on the two keys 30 degrees apart.
            m1.SpecificHeatCapacity.Append(25.0, 460.0);
            m1.SpecificHeatCapacity.Append(600.0, 775.0);
            m1.SpecificHeatCapacity.Append(630.0, 580.0);
            m1.SpecificHeatCapacity.Append(700.0, 590.0);

            m1.InitialTemperature = 25.0;
            m1.DefaultDiffusivity = 1.337;

            IMoldingMaterial m2 = this.Analysis.CreateMoldingMaterial();
            m2.Name = "1.2343";
            m2.Thumbnail = this.ThumbnailMaterial;
            m2.LinkParent(groupToolSteels);

            m2.DiscretizationRank = 0;

            // For 1.2343, conductivity rises to 30.1 at 450, eases slightly to 29.7 at 600, and
            // then jumps to 33.4 at 700 before reaching 35 at 1500.
            m2.ThermalConductivity.Append(25.0, 27.9);
            m2.ThermalConductivity.Append(100.0, 28.5);
            m2.ThermalConductivity.Append(450.0, 30.1);
            m2.ThermalConductivity.Append(500.0, 30.0);
            m2.ThermalConductivity.Append(550.0, 29.9);
            m2.ThermalConductivity.Append(600.0, 29.7);
            m2.ThermalConductivity.Append(700.0, 33.4);
            m2.ThermalConductivity.Append(1500.0, 35.0);
            // Density drops by 110 between 450 and 500 (7800 to 7690), much more than the 45 lost
            // over the 425 degrees before that.
            m2.VolumetricMassDensity.Append(25.0, 7845.0);
            m2.VolumetricMassDensity.Append(450.0, 7800.0);
            m2.VolumetricMassDensity.Append(500.0, 7690.0);
            m2.VolumetricMassDensity.Append(550.0, 7670.0);
            m2.VolumetricMassDensity.Append(600.0, 7650.0);
            m2.VolumetricMassDensity.Append(1500.0, 7400.0);
            m2.SpecificHeatCapacity.Append(25.0, 460.0);
            m2.SpecificHeatCapacity.Append(450.0, 510.0);
            m2.SpecificHeatCapacity.Append(500.0, 550.0);
            m2.SpecificHeatCapacity.Append(550.0, 570.0);
            m2.SpecificHeatCapacity.Append(600.0, 590.0);
            m2.SpecificHeatCapacity.Append(1500.0, 700.0);

            m2.InitialTemperature = 25.0;
            // The DefaultDiffusivity of 7.178 is the highest among the molding materials apart
            // from the chill material's 9.83.
            m2.DefaultDiffusivity = 7.178;
        }

        private void CreateCeramicShells(IMaterialGroup groupCeramicShells)
        {
            // Adds two ceramic shell materials, both with one-point tables and DiscretizationRank
            // 0.
            IMoldingMaterial m1 = this.Analysis.CreateMoldingMaterial();
            m1.Name = "Si40Zi40Al20";
            m1.Thumbnail = this.ThumbnailMaterial;
            m1.LinkParent(groupCeramicShells);

            m1.DiscretizationRank = 0L;

            m1.ThermalConductivity.Append(25.0, 1.0);
            m1.VolumetricMassDensity.Append(25.0, 2000.0);
            m1.SpecificHeatCapacity.Append(25, 1000.0);
            // The starting temperature of 750 makes this the only entry outside the casting group
            // whose InitialTemperature is not 25.
            m1.InitialTemperature = 750;
            m1.DefaultDiffusivity = 0.5;

            IMoldingMaterial m2 = this.Analysis.CreateMoldingMaterial();
            m2.Name = "Ceramic";
            m2.Thumbnail = this.ThumbnailMaterial;
            m2.LinkParent(groupCeramicShells);

            m2.DiscretizationRank = 0L;

            // The plain Ceramic entry has one-point tables as well: conductivity 2.0, density 3500
            // and specific heat 500, all at 25.
            m2.ThermalConductivity.Append(25.0, 2.0);
            m2.VolumetricMassDensity.Append(25.0, 3500.0);
            m2.SpecificHeatCapacity.Append(25, 500.0);

            m2.InitialTemperature = 25.0;
            m2.DefaultDiffusivity = 1.053;
        }

        private void CreateChillMaterials(IMaterialGroup groupChillMaterials)
        {
            // Adds one chill material with DiscretizationRank 75, a value used nowhere else in the
            // class.
            IMoldingMaterial m1 = this.Analysis.CreateMoldingMaterial();
            m1.Name = "GJL-250";
            m1.Thumbnail = this.ThumbnailMaterial;
            m1.LinkParent(groupChillMaterials);

            m1.DiscretizationRank = 75L;

            // Conductivity starts at 20 while density starts at 25. It falls from 40 to 30 by 1100
            // and then stays at 30 up to 1500.
            m1.ThermalConductivity.Append(20.0, 40.0);
            m1.ThermalConductivity.Append(1100.0, 30.0);
            m1.ThermalConductivity.Append(1500.0, 30.0);
            // Density falls to 6900 at 1100, rises slightly to 6910 at 1160, and then falls again
            // to 6700 at 1500.
            m1.VolumetricMassDensity.Append(25.0, 7300.0);
            m1.VolumetricMassDensity.Append(1100.0, 6900.0);
            m1.VolumetricMassDensity.Append(1160.0, 6910.0);
            m1.VolumetricMassDensity.Append(1200.0, 6870.0);
            m1.VolumetricMassDensity.Append(1500.0, 6700.0);
            // Specific heat peaks at 900 at 700, falls to 750 at 1200, and rises to 850 at 1500.
            m1.SpecificHeatCapacity.Append(25.0, 460.0);
            m1.SpecificHeatCapacity.Append(700.0, 900.0);
            m1.SpecificHeatCapacity.Append(1100.0, 800.0);
            m1.SpecificHeatCapacity.Append(1200.0, 750.0);
            m1.SpecificHeatCapacity.Append(1500.0, 850.0);

            m1.InitialTemperature = 25.0;
            // The DefaultDiffusivity of 9.83 is the highest of any entry outside the casting
            // group.
            m1.DefaultDiffusivity = 9.83;
        }

        private void CreateInsulatingSleeves(IMaterialGroup groupInsulatingSleeves)
        {
            // Adds one insulating sleeve material with DiscretizationRank 0. All three of its
            // tables share nine keys from 25 to 1500.
            IMoldingMaterial m1 = this.Analysis.CreateMoldingMaterial();
            m1.Name = "Ceramic Insulation";
            m1.Thumbnail = this.ThumbnailMaterial;
            m1.LinkParent(groupInsulatingSleeves);

            m1.DiscretizationRank = 0L;

            // Conductivity grows almost sixfold, from 0.14 to 0.83 (0.83 / 0.14 ≈ 5.9). The
            // largest single rise, 0.22, lies between the last two keys.
            m1.ThermalConductivity.Append(25.0, 0.14);
            m1.ThermalConductivity.Append(200.0, 0.17);
            m1.ThermalConductivity.Append(400.0, 0.21);
            m1.ThermalConductivity.Append(600.0, 0.26);
            m1.ThermalConductivity.Append(800.0, 0.31);
            m1.ThermalConductivity.Append(1000.0, 0.33);
            m1.ThermalConductivity.Append(1200.0, 0.53);
            m1.ThermalConductivity.Append(1400.0, 0.61);
            m1.ThermalConductivity.Append(1500.0, 0.83);
            // At 470 to 620, density is the lowest of any solid material here. It rises with
            // temperature rather than falling, by 90 between 1400 and 1500 alone.
            m1.VolumetricMassDensity.Append(25.0, 470.0);
            m1.VolumetricMassDensity.Append(200.0, 470.0);
            m1.VolumetricMassDensity.Append(400.0, 480.0);
            m1.VolumetricMassDensity.Append(600.0, 480.0);
            m1.VolumetricMassDensity.Append(800.0, 480.0);
            m1.VolumetricMassDensity.Append(1000.0, 480.0);
            m1.VolumetricMassDensity.Append(1200.0, 490.0);
            m1.VolumetricMassDensity.Append(1400.0, 530.0);
            m1.VolumetricMassDensity.Append(1500.0, 620.0);
            // Specific heat rises from 940 to 1210 by 400 and then stays between 1200 and 1220 up
            // to 1500.
            m1.SpecificHeatCapacity.Append(25.0, 940.0);
            m1.SpecificHeatCapacity.Append(200.0, 1100.0);
            m1.SpecificHeatCapacity.Append(400.0, 1210.0);
            m1.SpecificHeatCapacity.Append(600.0, 1200.0);
            m1.SpecificHeatCapacity.Append(800.0, 1210.0);
            m1.SpecificHeatCapacity.Append(1000.0, 1220.0);
            m1.SpecificHeatCapacity.Append(1200.0, 1220.0);
            m1.SpecificHeatCapacity.Append(1400.0, 1220.0);
            m1.SpecificHeatCapacity.Append(1500.0, 1220.0);

            // Like most molding materials, this entry starts at 25. Its DefaultDiffusivity of 1.0
            // is set directly, as on every other entry.
            m1.InitialTemperature = 25.0;
            m1.DefaultDiffusivity = 1.0;
        }

        /// <summary>
        /// The material database thumbnail for database structure.
        /// </summary>
        public ITexture2d ThumbnailMaterialDatabase { get; } = TextureHelper.ReadFromResource("Ixbera.Main.Resources\\ThumbnailMaterialDatabase.png");

        /// <summary>
        /// The material database thumbnail for cast materials.
        /// </summary>
        public ITexture2d ThumbnailCastingMaterials { get; } = TextureHelper.ReadFromResource("Ixbera.Main.Resources\\ThumbnailCastingMaterials.png");

        /// <summary>
        /// The material database thumbnail for mold materials.
        /// </summary>
        public ITexture2d ThumbnailMoldingMaterials { get; } = TextureHelper.ReadFromResource("Ixbera.Main.Resources\\ThumbnailMoldingMaterials.png");

        /// <summary>
        /// The material database thumbnail for exothermic compounds.
        /// </summary>
        public ITexture2d ThumbnailExothermicCompounds { get; } = TextureHelper.ReadFromResource("Ixbera.Main.Resources\\ThumbnailExothermicCompounds.png");

        /// <summary>
        /// The material database thumbnail for heat exchange devices.
        /// </summary>
        public ITexture2d ThumbnailHeatExchangeDevices { get; } = TextureHelper.ReadFromResource("Ixbera.Main.Resources\\ThumbnailHeatExchangeDevices.png");

        /// <summary>
        /// The material database thumbnail for special fluids.
        /// </summary>
        public ITexture2d ThumbnailSpecialFluids { get; } = TextureHelper.ReadFromResource("Ixbera.Main.Resources\\ThumbnailSpecialFluids.png");

        /// <summary>
        /// The material database thumbnail for aluminium alloys.
        /// </summary>
        public ITexture2d ThumbnailAluminiumAlloys { get; } = TextureHelper.ReadFromResource("Ixbera.Main.Resources\\ThumbnailAluminiumAlloys.png");

        /// <summary>
        /// The material database thumbnail for copper alloys.
        /// </summary>
        public ITexture2d ThumbnailCopperAlloys { get; } = TextureHelper.ReadFromResource("Ixbera.Main.Resources\\ThumbnailCopperAlloys.png");

        /// <summary>
        /// The material database thumbnail for iron alloys.
        /// </summary>
        public ITexture2d ThumbnailIronAlloys { get; } = TextureHelper.ReadFromResource("Ixbera.Main.Resources\\ThumbnailIronAlloys.png");

        /// <summary>
        /// The material database thumbnail for magnesium alloys.
        /// </summary>
        public ITexture2d ThumbnailMagnesiumAlloys { get; } = TextureHelper.ReadFromResource("Ixbera.Main.Resources\\ThumbnailMagnesiumAlloys.png");

        /// <summary>
        /// The material database thumbnail for steel alloys.
        /// </summary>
        public ITexture2d ThumbnailSteelAlloys { get; } = TextureHelper.ReadFromResource("Ixbera.Main.Resources\\ThumbnailSteelAlloys.png");

        /// <summary>
        /// The material database thumbnail for titanium alloys.
        /// </summary>
        public ITexture2d ThumbnailTitaniumAlloys { get; } = TextureHelper.ReadFromResource("Ixbera.Main.Resources\\ThumbnailTitaniumAlloys.png");

        /// <summary>
        /// The material database thumbnail for zinc alloys.
        /// </summary>
        public ITexture2d ThumbnailZincAlloys { get; } = TextureHelper.ReadFromResource("Ixbera.Main.Resources\\ThumbnailZincAlloys.png");

        /// <summary>
        /// The material database thumbnail for mould sand.
        /// </summary>
        public ITexture2d ThumbnailMoldingSands { get; } = TextureHelper.ReadFromResource("Ixbera.Main.Resources\\ThumbnailMoldingSands.png");

        /// <summary>
        /// The material database thumbnail for core sand.
        /// </summary>
        public ITexture2d ThumbnailCoreSands { get; } = TextureHelper.ReadFromResource("Ixbera.Main.Resources\\ThumbnailCoreSands.png");

        /// <summary>
        /// The material database thumbnail for tool steels.
        /// </summary>
        public ITexture2d ThumbnailToolSteels { get; } = TextureHelper.ReadFromResource("Ixbera.Main.Resources\\ThumbnailToolSteels.png");

        /// <summary>
        /// The material database thumbnail for ceramic shells.
        /// </summary>
        public ITexture2d ThumbnailCeramicShells { get; } = TextureHelper.ReadFromResource("Ixbera.Main.Resources\\ThumbnailCeramicShells.png");

        /// <summary>
        /// The material database thumbnail for chill materials.
        /// </summary>
        public ITexture2d ThumbnailChillMaterials { get; } = TextureHelper.ReadFromResource("Ixbera.Main.Resources\\ThumbnailChillMaterials.png");

        /// <summary>
        /// The material database thumbnail for insulating sleeves.
        /// </summary>
        public ITexture2d ThumbnailInsulatingSleeves { get; } = TextureHelper.ReadFromResource("Ixbera.Main.Resources\\ThumbnailInsulatingSleeves.png");

        /// <summary>
        /// The material database thumbnail for generic materials.
        /// </summary>
        public ITexture2d ThumbnailMaterial { get; } = TextureHelper.ReadFromResource("Ixbera.Main.Resources\\ThumbnailMaterial.png");
    }
}
