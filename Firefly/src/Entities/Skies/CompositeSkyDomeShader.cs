/*
 * Groups the clouds, scattering and textured shader proxies used for a sky dome, creating all
 * three in the constructor and releasing them together when the group is disposed.
 */
using System;
using Firefly.Shaders;

namespace Firefly.Entities.Skies
{
    public class CompositeSkyDomeShader : Firefly.Framework.IDisposable, IDisposable
    {
        public PerlinCloudsShader CloudsShader { get; set; }

        public ScatteringShader ScatteringShader { get; set; }

        public TexturedShader TexturedShader { get; set; }

        public CompositeSkyDomeShader()
        {
            CloudsShader = new PerlinCloudsShader();
            ScatteringShader = new ScatteringShader();
            TexturedShader = new TexturedShader();
        }

       public bool Disposed { get; protected set; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // Inner shaders are disposed only on the explicit path; the finalizer leaves them
            // alone because they may already have been finalized.
            if(disposing)
            {
                CloudsShader.Dispose();
                ScatteringShader.Dispose();
                TexturedShader.Dispose();
            }

            Disposed = true;
        }

        ~CompositeSkyDomeShader()
        {
            Dispose(false);
        }
    }
}
