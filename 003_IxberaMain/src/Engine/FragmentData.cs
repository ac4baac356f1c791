/*
 * Immutable value holding one fragment's color, position, normal and id; the constructor is the
 * only place its readonly fields are set, and the properties just return them.
 */
using Ixbera.Base;
using Ixbera.Base.Math;

namespace Ixbera.Main.Engine
{
    public struct FragmentData
    {
        #region Public Properties

        public Color Color
        {
            get { return _color; }
        }

        public Real3 Position
        {
            get { return _position; }
        }

        public Real3 Normal
        {
            get { return _normal; }
        }

        public UniqueId Id
        {
            get { return _id; }
        }

        #endregion Public Properties

        #region Private Fields

        private readonly Color _color;
        private readonly Real3 _position;
        private readonly Real3 _normal;
        private readonly UniqueId _id;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// A default(FragmentData) bypasses this constructor, leaving every field at its type's
        /// default value.
        /// </summary>
        public FragmentData(Color color, Real3 position, Real3 normal, UniqueId id)
        {
            _color = color;
            _position = position;
            _normal = normal;
            _id = id;
        }

        #endregion Public Constructors
    }
}
