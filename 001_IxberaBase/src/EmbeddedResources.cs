/*
 * Reads manifest resources from the assembly of the type a subclass returns from DerivedType.
 * GetFiles lists resource names, and ReadText returns one resource's whole content as text.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Ixbera.Base {
    public abstract class EmbeddedResources {
        #region Public Methods

        public IEnumerable<String> GetFiles() => DerivedType.Assembly.GetManifestResourceNames();

        public String ReadText(String filename) {
            // An unknown name yields a null stream, which the StreamReader constructor rejects
            // with ArgumentNullException.
            using (var stream = DerivedType.Assembly.GetManifestResourceStream(filename)) {
                using (var reader = new StreamReader(stream)) {
                    return reader.ReadToEnd();
                }
            }
        }

        #endregion
        #region Virtual Methods

        protected abstract Type DerivedType { get; }

        #endregion
    }
}
