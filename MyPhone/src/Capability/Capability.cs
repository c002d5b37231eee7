/*
 * Measures device performance. Cpu starts sixteen worker threads that each count passes of a fixed
 * integer or floating-point loop in their own slot. A per-frame rendering handler on the calling
 * thread starts a stopwatch once all threads are spinning. After more than five seconds it turns
 * the summed counts into a per-millisecond score, stops the workers and posts the completion event
 * back to that thread. Gpu fills two shared static lists with textures and coloured cubes on a
 * pool thread, then either posts completion through the captured synchronization context or, if
 * cancelled, discards the lists. Cube supplies the corner and face tables that PolygonHelper turns
 * into a lit, single-colour vertex buffer.
 */
namespace MyPhone.Capability
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Diagnostics;
    using System.Threading;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using System.Windows.Resources;
    using System.IO.IsolatedStorage;

    public class Cpu
    {
        /// <summary>
        /// Number of worker threads; _runningCounts needs one slot per thread, so both sizes must
        /// stay equal.
        /// </summary>
        private int _threadCount = 16;
        private int[] _runningCounts = new int[16];
        /// <summary>
        /// Counts started workers, updated with Interlocked; workers wait until it reaches
        /// _threadCount, and the rendering handler uses the same condition to start timing.
        /// </summary>
        private volatile int _runningThreadCount = 0;

        private List<Thread> _threads;
        private Stopwatch _stopwatch;
        private SynchronizationContext _synchronizationContext;
        /// <summary>
        /// Volatile so the workers see the change to false made by Cancel and leave their loops.
        /// </summary>
        private volatile bool Testing;

        public int Score { get; set; }

        /// <summary>
        ///   Begin the test.  When completed, the Score
        ///   is set and the TestCompleted event is raised.
        /// </summary>
        public void Test(string type)
        {
            this.Testing = true;
            Score = 0;
            // Captured so events raised from the rendering handler are posted back to the thread
            // that called Test.
            _synchronizationContext = SynchronizationContext.Current;
            _stopwatch = new Stopwatch();
            _threads = new List<Thread>();
            _runningThreadCount = 0;

            for (int i = 0; i < _threadCount; i++)
            {
                // Reset because each call reuses the same array.
                _runningCounts[i] = 0;
            }

            for (int i = 0; i < _threadCount; i++)
            {
                if (type == "int")
                {
                    Thread t = new Thread(DoTestInt);
                    t.Start(i);
                }
                else
                {
                    Thread t = new Thread(DoTestFloat);
                    t.Start(i);
                }
            }
            // Hooks the per-frame callback that starts and ends timing; Cancel removes it again.
            System.Windows.Media.CompositionTarget.Rendering += CompositionTarget_Rendering;
        }

        private void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            // Timing starts only once every worker has passed its start barrier, and only once,
            // since IsRunning stays true afterwards.
            if (_runningThreadCount == _threadCount  && !_stopwatch.IsRunning)
            {
                _stopwatch.Start();

                _synchronizationContext.Post((state) =>
                {
                    OnTestStarting();
                }, null);
            }

            if (_stopwatch.IsRunning)
            {
                long elapsedTime = _stopwatch.ElapsedMilliseconds;
                if (elapsedTime > 5000)
                {
                    // Summed as long so many counts cannot overflow an int. Example: 40,000,000
                    // passes over 5,010 ms give a Score of 7,984 passes per millisecond after
                    // integer division.
                    long totalRuns = _runningCounts.Sum(c => (long)c);
                    Score = (int)(totalRuns / elapsedTime);
                    // Cancel stops the stopwatch and clears Testing, which ends the worker loops;
                    // it also removes this handler, so this branch runs once.
                    Cancel();

                    _synchronizationContext.Post((state) =>
                    {
                        OnTestCompleted();
                    }, null);
                }
            }
        }

        public void Cancel()
        {
            _stopwatch.Stop();
            System.Windows.Media.CompositionTarget.Rendering -= CompositionTarget_Rendering;
            // Collects only on the first Cancel of a run, so a second call just stops the
            // stopwatch again.
            if (this.Testing)
            {
                this.Testing = false;
                System.GC.Collect();
            }
        }

        /// <summary>
        ///   The work to be done on each thread, running continuously
        ///   until cancelled.
        /// </summary>
        private void DoTestInt(object state)
        {
            int threadIndex = (int)state;
            // Start barrier: each worker counts itself in, then sleeps in 10 ms steps until all
            // are running, so timing covers all threads working at once.
            Interlocked.Increment(ref _runningThreadCount);

            while (_runningThreadCount < _threadCount)
            {
                Thread.Sleep(10);
            }

            long result = 0;
            // The count bound keeps the int from overflowing; the loop ends when Cancel clears
            // Testing.
            for (int count = 0; count < int.MaxValue && Testing; count++)
            {
                // The product terms cancel in pairs, so the value becomes 2 * result + 80 each
                // pass while the multiplications are still executed.
                result = result + result + 100 - 20 + result * count - result * count + result * count - result * count + result * count - result * count + result * count - result * count + result * count - result * count + result * count - result * count;
                // Each thread increments only its own slot, so no lock is needed; the rendering
                // handler reads these slots while they change.
                _runningCounts[threadIndex]++;
            }
            // Counts itself out once the loop ends.
            Interlocked.Decrement(ref _runningThreadCount);
        }

        private void DoTestFloat(object state)
        {
            int threadIndex = (int)state;
            Interlocked.Increment(ref _runningThreadCount);

            while (_runningThreadCount < _threadCount)
            {
                Thread.Sleep(10);
            }

            double result = 0;
            for (int count = 0; count < int.MaxValue && Testing; count++)
            {
                // Adds the same constant expression each pass; only the pass count in
                // _runningCounts feeds the score.
                result += Math.Pow(Math.PI, Math.PI) + Math.Sqrt(Math.PI) + Math.Log10(Math.PI) + Math.Sin(Math.PI) + Math.Round(Math.PI);
                _runningCounts[threadIndex]++;
            }
            Interlocked.Decrement(ref _runningThreadCount);
        }

        /// <summary>
        ///   Raised when the test is completed and a Score value is
        ///   available.
        /// </summary>
        public event EventHandler TestCompleted;

        protected virtual void OnTestCompleted()
        {
            if (TestCompleted != null)
                TestCompleted(this, EventArgs.Empty);
        }

        public event EventHandler TestStarting;

        protected virtual void OnTestStarting()
        {
            if (TestStarting != null)
                TestStarting(this, EventArgs.Empty);
        }
    }

    public class Gpu
    {
        /// <summary>
        /// Number of textures and cubes that InitData builds.
        /// </summary>
        public static int Sprite2DCount = 15360;
        public static int Sprite3DCount = 861;
        
        private volatile bool _cancelling;
        /// <summary>
        /// Starts true so Cancel returns at once when no load is running; the worker sets it true
        /// again when it finishes or gives up.
        /// </summary>
        private volatile bool _cancelled = true;
        private SynchronizationContext _synchronizationContext;

        /// <summary>
        /// Static, so all Gpu instances share the same loaded lists.
        /// </summary>
        private static List<Texture2D> _sprite2Ds = new List<Texture2D>();
        private static List<PolygonHelper> _sprite3Ds = new List<PolygonHelper>();
        public static List<Texture2D> Sprite2Ds
        {
            get { return _sprite2Ds; }
        }

        public static List<PolygonHelper> Sprite3Ds
        {
            get { return _sprite3Ds; }
        }

        public void InitData()
        {
         
                _synchronizationContext = SynchronizationContext.Current;
                _cancelled = false;
                _cancelling = false;

                if (_sprite2Ds == null)
                {
                    _sprite2Ds = new List<Texture2D>();
                }

                if (_sprite3Ds == null)
                {
                    _sprite3Ds = new List<PolygonHelper>();
                }

                // Drops the results of any earlier load before refilling on the pool thread.
                _sprite2Ds.Clear();
                _sprite3Ds.Clear();


                ThreadPool.QueueUserWorkItem(ctx =>
                {
                        // Every Load uses the same asset name, so all Sprite2DCount entries come
                        // from one image.
                        ContentManager contents = (Application.Current as App).Content;
                        for (int i = 0; i < Sprite2DCount && !_cancelling; i++)
                        {
                            Texture2D texture = contents.Load<Texture2D>("Image/WhiteRectangle");
                            _sprite2Ds.Add(texture);
                        }

                        for (int i = 0; i < Sprite3DCount && !_cancelling; i++)
                        {
                            // Each cube gets a random colour, one value from 0 to 255 per channel.
                            PolygonHelper ph = new PolygonHelper(Cube.Corners, Cube.Faces, new Color(Global.Random.Next(256), Global.Random.Next(256), Global.Random.Next(256)));
                            _sprite3Ds.Add(ph);
                        }
                    // Both loops stop early once Cancel sets _cancelling; partial results are
                    // dropped and no completion event is posted.
                    if (_cancelling)
                    {
                        _sprite2Ds.Clear();
                        _sprite3Ds.Clear();
                        _cancelled = true;
                        return;
                    }
                    _cancelled = true;
                    // Completion is posted to the thread that called InitData.
                    _synchronizationContext.Post(state => OnInitDataCompleted(), null);
                });
        }

        public void Cancel()
        {
            _cancelling = true;

            // Spins until the worker signals it has stopped, so the lists are not cleared while it
            // still adds to them; the calling thread is blocked for that time.
            while (!_cancelled)
            {
            }
            _sprite2Ds.Clear();
            _sprite3Ds.Clear();
        }

        public event EventHandler InitDataCompleted;

        protected virtual void OnInitDataCompleted()
        {
            if (InitDataCompleted != null)
                InitDataCompleted(this, EventArgs.Empty);
        }

    }

    public static class Cube
    {
        /// <summary>
        /// Eight corners of a cube with side length 2 centred on the origin; Faces indexes into
        /// this array.
        /// </summary>
        public static Vector3[] Corners = new Vector3[]
		{
			new Vector3( 1, 1, 1 ),
			new Vector3( 1, -1, 1 ),
			new Vector3( -1, -1, 1 ),
			new Vector3( -1, 1, 1 ),
			new Vector3( 1, 1, -1 ),
			new Vector3( 1, -1, -1 ),
			new Vector3( -1, -1, -1 ),
			new Vector3( -1, 1, -1 ),
		};

        /// <summary>
        /// Six quads of four corner indexes each; CreateVertices splits each one into two
        /// triangles.
        /// </summary>
        public static int[][] Faces =
        {
			new int[] { 0, 1, 2, 3 },
			new int[] { 0, 3, 7, 4 }, 
			new int[] { 0, 4, 5, 1 }, 
			new int[] { 1, 5, 6, 2 }, 
			new int[] { 2, 6, 7, 3 }, 
			new int[] { 4, 7, 6, 5 },
		};
    }


    public class PolygonHelper
    {
        protected VertexBuffer vb;
        protected Texture2D texture;
        protected BasicEffect be;
        protected Matrix world;

        public Matrix World
        {
            get { return world; }
            set { world = value; }
        }

        public Color Color
        {
            set
            {
                GraphicsDevice device = SharedGraphicsDeviceManager.Current.GraphicsDevice;
                // A 1x1 texture of the colour gives a solid fill: every vertex has texture
                // coordinate zero, so the whole cube samples this one texel.
                texture = new Texture2D(device, 1, 1, false, SurfaceFormat.Color);
                texture.SetData(new[] { value });
                // The effect gets a new texture rather than an update of the old one.
                be.Texture = texture;
            }
        }

        public PolygonHelper(Vector3[] corners, int[][] faces, Color color)
        {
            GraphicsDevice device = SharedGraphicsDeviceManager.Current.GraphicsDevice;
            VertexPositionNormalTexture[] vertices = CreateVertices(corners, faces);
            vb = new VertexBuffer(device,
            VertexPositionNormalTexture.VertexDeclaration, vertices.Length,
            BufferUsage.WriteOnly);
            vb.SetData(0, vertices, 0, vertices.Length,
            VertexPositionNormalTexture.VertexDeclaration.VertexStride);
            texture = new Texture2D(device, 1, 1, false, SurfaceFormat.Color);
            texture.SetData(new[] { color });

            be = new BasicEffect(device);
            // Default lighting uses the face normals from CreateVertices to shade each side
            // differently.
            be.EnableDefaultLighting();
            be.LightingEnabled = true;
            be.Texture = texture;
            be.TextureEnabled = true;
        }

        public void Draw(Matrix view, Matrix projection)
        {
            GraphicsDevice device = SharedGraphicsDeviceManager.Current.GraphicsDevice;
            device.SetVertexBuffer(vb);
            be.World = world;
            be.View = view;
            be.Projection = projection;
            be.CurrentTechnique.Passes[0].Apply();
            // VertexCount / 3 is the triangle count; for Cube, 36 vertices give 12 triangles.
            device.DrawPrimitives(PrimitiveType.TriangleList, 0, vb.VertexCount / 3);
        }

        /// <summary>
        /// Creates the vertices or wrapped faces on the polyhedron.
        /// Each polygon face is translated to actual vertex points.
        /// </summary>
        /// <param name="corners">List of points (vertices) composing the corners of the object to render.</param>
        /// <param name="faces">Each array of integers defines a different face or polygon. The integers
        /// are indexes into the corners array.</param>
        /// <returns>
        /// Returns all the resulting points of each vertex of the object to render.
        /// </returns>
        private static VertexPositionNormalTexture[] CreateVertices(Vector3[] corners, int[][] faces)
        {
            // Fan triangulation: a face of n corners gives n - 2 triangles. For Cube, 6 quads give
            // 12 triangles and 36 vertices.
            int faceCount = 0;
            foreach (int[] face in faces)
                faceCount += face.Length - 2;
            var vertices = new VertexPositionNormalTexture[faceCount * 3];
            int j = 0;
            foreach (int[] face in faces)
            {
                for (int i = 0; i < face.Length - 2; i++)
                {
                    // Every triangle of a face shares the face's first corner.
                    vertices[j++] = new VertexPositionNormalTexture(corners[face[0]], Vector3.Zero, Vector2.Zero);
                    vertices[j++] = new VertexPositionNormalTexture(corners[face[i + 1]], Vector3.Zero, Vector2.Zero);
                    vertices[j++] = new VertexPositionNormalTexture(corners[face[i + 2]], Vector3.Zero, Vector2.Zero);
                }
                // The normal comes from the last triangle written and is applied to every vertex
                // of the face, which matches all of its triangles only when the face is planar;
                // its direction follows the cross order and the face's corner order.
                Vector3 p0 = vertices[j - 1].Position - vertices[j - 3].Position;
                Vector3 p1 = vertices[j - 1].Position - vertices[j - 2].Position;
                Vector3 normal = Vector3.Cross(p1, p0);
                // Walks back over the (n - 2) * 3 vertices just written for this face.
                for (int k = 0; k < (face.Length - 2) * 3; k++)
                    vertices[j - 1 - k].Normal = normal;
            }
            return vertices;
        }
    }
}
