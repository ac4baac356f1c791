/*
 * Holds one RenderSystem and the MeshManager built on it, and hands out viewports, view observers
 * and video encoders to callers. Initialize must succeed before CreateRenderingViewport returns a
 * real viewport. Until then, and after a failed start or a Shutdown, callers get a NullView
 * instead. Shutdown does nothing unless the engine is running.
 */
using System;
using Ixbera.Base;
using Ixbera.Main;
using Ixbera.Main.Engine;
using System.Collections.Generic;

namespace Ixbera.Interop.Engine
{
    // GraphicsEngine class. It starts up and shuts down the render
    // engine. It also provides an interface to create objects that
    // can be used to render into viewports.

    public sealed class GraphicsEngine : IGraphicsEngine
    {
        private bool _initialized;
        private RenderSystem _renderSystem;
        private MeshManager _meshManager;
        private readonly Dictionary<WorkspaceView, ViewObserver> ViewObservers;

        private RenderSystem RenderSystem
        {
            get { return _renderSystem; }
            set { _renderSystem = value; }
        }

        private MeshManager MeshManager
        {
            get { return _meshManager; }
            set { _meshManager = value; }
        }

        public Boolean Initialized
        {
            get { return _initialized; }
            private set { _initialized = value; }
        }

        public GraphicsEngine()
        {
            ViewObservers = new Dictionary<WorkspaceView, ViewObserver>();
            _initialized = false;
        }



        /// <summary>
        /// Only a concrete Viewport gets a working observer, built over the current render system
        /// and mesh manager. Any other IRenderingViewport gets a NullViewObserver.
        /// </summary>
        public IViewportObserver CreateViewObserver(IRenderingViewport view)
        {
            if (view is Viewport viewport)
                return new ViewObserver(RenderSystem, MeshManager, viewport);

            return new NullViewObserver();
        }



        public IRenderingViewport CreateRenderingViewport()
        {
            if (Initialized)
                return RenderSystem.CreateViewport();

            Log.Failure("Graphics Engine not initialized. Returning NullView.");
            return new NullView();
        }

        public IVideoEncoder CreateVideoEncoder() { return new VideoEncoder(); }

        // Start the rendering engine.
        public void Initialize()
        {
            RenderSystem = new RenderSystem();
            // The MeshManager is created only after the native start reports Logical.True, because
            // it keeps this RenderSystem instance for creating its meshes.
            if (RenderSystem.Initialize() == Logical.True)
            {
                MeshManager = new MeshManager(RenderSystem);

                Initialized = true;
            }
            else
            {
                // Clearing the failed system keeps later calls from reaching it. Setting
                // Initialized to false makes CreateRenderingViewport fall back to NullView.
                RenderSystem = null;

                Initialized = false;

                Log.Failure("Failed to initialize graphics engine.");
            }
        }

        // Terminate the rendering engine by releasing the rendering system.
        public void Shutdown()
        {
            if (Initialized)
            {
                RenderSystem = null;

                Initialized = false;
            }
        }
    }
}
