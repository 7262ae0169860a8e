/*
 * Builds a 129×129 height map in memory from a sine-cosine hill, then builds and initialises a
 * QuadTerrain inside a Game's Initialize, where a graphics device exists, and exits before the
 * first frame. Look places the camera and updates the camera and then the terrain, so that patch
 * selection sees the new view. The tests read the patches drawn this frame from SortedNodeList and
 * RenderedPrimitives. They check detail against distance, neighbour depths and stitching, culling,
 * how the level of detail scales, how stitching variants cover a patch, which textures get
 * disposed, and the height interpolation of GetHeightEx.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Firefly.Components.Cameras;
using Firefly.Components.Terrain;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Firefly.Tests
{
    // Inside this namespace, before QuadTerrain's namespace of the same name.
    using QuadTerrain = FireFly.Components.TerrainComponent.QuadTerrain;

    public class TerrainTests
    {
        /// <summary>
        /// 129 vertices give 128 cells a side; at an XZ scale of 10 the map spans 0 to 1280, so 640
        /// is its middle.
        /// </summary>
        const int Size = 129;

        /// <summary>Hills: 128 + 100 sin(x / 10) cos(z / 13), in the red channel.</summary>
        static int Height(int x, int z)
        {
            // Ranges from 28 to 228, so the value fits in the byte of the red channel.
            return (int)Math.Round(128 + 100 * Math.Sin(x / 10.0) * Math.Cos(z / 13.0));
        }

        /// <summary>A game whose Initialize runs the test's body, then exits before the first frame.</summary>
        class TerrainGame : Game
        {
            private readonly Action<TerrainGame> _body;

            public TerrainGame(Action<TerrainGame> body)
            {
                // Registering a GraphicsDeviceManager gives the game its GraphicsDevice, which the
                // body uses to make textures.
                new GraphicsDeviceManager(this);
                Content.RootDirectory = "Content";
                _body = body;
            }

            protected override void Initialize()
            {
                // Initialize runs once the device exists. Exit lets Run return without drawing a
                // frame.
                _body(this);
                Exit();
            }
        }

        static void WithTerrain(Action<QuadTerrain, FreeCamera> test)
        {
            using (TerrainGame game = new TerrainGame(g =>
            {
                // One mip level in Color format, so SetData takes one Color per pixel.
                Texture2D map = new Texture2D(g.GraphicsDevice, Size, Size, 1, TextureUsage.None, SurfaceFormat.Color);
                Color[] pixels = new Color[Size * Size];
                for (int z = 0; z < Size; z++)
                    for (int x = 0; x < Size; x++)
                        pixels[x + z * Size] = new Color((byte)Height(x, z), 0, 0, 255);
                map.SetData(pixels);

                FreeCamera camera = new FreeCamera(g);
                // Judging by GetHeightEx below, 10 is the XZ spacing between vertices and 3 the
                // height scale. 65 is the vertex count a side of a patch block.
                QuadTerrain terrain = new QuadTerrain(g, camera, new TerrainShader(g.Content.Load<Effect>("terrainShader")), map, 9, 65, 10f, 3f);
                terrain.Initialize();
                test(terrain, camera);
            }))
            {
                game.Run();
            }
        }

        static void Look(QuadTerrain terrain, FreeCamera camera, Vector3 position, float yaw, float pitch)
        {
            camera.Position = position;
            camera.Yaw = yaw;
            camera.Pitch = pitch;
            GameTime time = new GameTime(TimeSpan.Zero, TimeSpan.Zero, TimeSpan.Zero);
            camera.Update(time);
            terrain.Update(time);
        }

        static List<GeoMipMapNode> Drawn(QuadTerrain terrain)
        {
            // Only patches kept this frame are in SortedNodeList; it is empty when the view shows
            // no terrain.
            return terrain.SortedNodeList.Cast<GeoMipMapNode>().ToList();
        }

        [Fact]
        public void NearerPatchesAreNeverCoarserAndNeighboursDifferByOneLevel()
        {
            WithTerrain((terrain, camera) =>
            {
                // Low over one corner, looking across the map.
                terrain.LevelOfDetail = 2f;
                Look(terrain, camera, new Vector3(100, 500, 100), MathHelper.Pi * 1.25f, -0.4f);
                List<GeoMipMapNode> drawn = Drawn(terrain);
                // Needs more than one depth, or the comparisons below would prove nothing.
                Assert.True(drawn.Select(n => n.Depth).Distinct().Count() > 1);

                foreach (GeoMipMapNode near in drawn)
                    foreach (GeoMipMapNode far in drawn)
                        if (near.DistanceFromCamera + (near.Scale - 1) * terrain.XZScale < far.DistanceFromCamera)
                            Assert.True(near.Depth >= far.Depth);

                foreach (GeoMipMapNode a in drawn)
                    foreach (GeoMipMapNode b in drawn)
                    {
                        if (!Touch(a, b))
                            continue;
                        // Patches that share an edge differ by at most one depth. The deeper one
                        // of an unequal pair must use a stitching variant other than None.
                        Assert.InRange(a.Depth - b.Depth, -1, 1);
                        if (b.Depth < a.Depth)
                            Assert.NotEqual((int)QuadPosition.None, a.StitchingVersion);
                    }
            });
        }

        [Fact]
        public void EveryStitchingVariantCoversItsPatchOnce()
        {
            WithTerrain((terrain, camera) =>
            {
                // Patches that read their own 65-vertex block: the triangles of each variant add up
                // to the patch's area, with no cell left out (the far row included) or drawn twice.
                foreach (GeoMipMapNode node in terrain.NodeList.Cast<GeoMipMapNode>().Where(n => n.Scale <= 65))
                    GameRun.AssertVariantsCoverThePatch(node.Indices, node.Scale - 1, 65, node.Position);
            });
        }

        /// <summary>True when the two patches share part of an edge.</summary>
        static bool Touch(GeoMipMapNode a, GeoMipMapNode b)
        {
            // Position.X and Position.Y are the patch's x and z in vertices, and Scale - 1 is its
            // width. For a at (0,0) with width 64 and b at (64,32) with width 32, ax + aw = bx and
            // the z ranges overlap, so they touch. Moving b to (64,64) fails the check 64 < 64, so
            // patches that meet only at a corner do not touch.
            float ax = a.Position.X, az = a.Position.Y, aw = a.Scale - 1, bx = b.Position.X, bz = b.Position.Y, bw = b.Scale - 1;
            bool sideBySide = (ax + aw == bx || bx + bw == ax) && az < bz + bw && bz < az + aw;
            bool aboveBelow = (az + aw == bz || bz + bw == az) && ax < bx + bw && bx < ax + aw;
            return sideBySide || aboveBelow;
        }

        [Fact]
        public void LoweringLevelOfDetailNeverDrawsMore()
        {
            WithTerrain((terrain, camera) =>
            {
                // Starts at int.MaxValue so the first level only has to draw at least one
                // primitive.
                int previous = int.MaxValue;
                foreach (float level in new[] { 6f, 3f, 2f, 1f, 0.5f, 0.1f })
                {
                    terrain.LevelOfDetail = level;
                    // High above the middle of the map, looking almost straight down, so the whole
                    // map is in view.
                    Look(terrain, camera, new Vector3(640, 2500, 640), 0, -MathHelper.PiOver2 + 0.01f);
                    Assert.InRange(terrain.RenderedPrimitives, 1, previous);
                    previous = terrain.RenderedPrimitives;
                }
                // At 0.1 the count is below the number of nodes in the tree.
                Assert.True(previous < terrain.NodeList.Count);
            });
        }

        [Fact]
        public void PatchesBehindTheCameraAreCulled()
        {
            WithTerrain((terrain, camera) =>
            {
                // At the far edge, looking away from the map (yaw 0 looks toward -Z... so the map
                // lies behind), then turned round to face it.
                Look(terrain, camera, new Vector3(640, 600, -50), MathHelper.Pi, -0.3f);
                Assert.True(terrain.RenderedPrimitives > 0);
                Look(terrain, camera, new Vector3(640, 600, -50), 0, -0.3f);
                // Facing away from the map, no patch is drawn.
                Assert.Equal(0, terrain.RenderedPrimitives);
                Assert.Empty(terrain.SortedNodeList);
            });
        }

        [Fact]
        public void MapsAndShaderTakeWhatTheyAreGiven()
        {
            using (TerrainGame game = new TerrainGame(g =>
            {
                // A height map leaves the loaded texture to the content manager, which hands it out
                // again to the next one.
                new HeightMap(g.Content, "hill");
                // Building a HeightMap from content leaves the loaded texture undisposed.
                Assert.False(g.Content.Load<Texture2D>("hill").IsDisposed);
                // A map longer than it is wide gets its normals.
                new NormalMap(g.GraphicsDevice, new HeightMap(new Texture2D(g.GraphicsDevice, 2, 3, 1, TextureUsage.None, SurfaceFormat.Color)), 1, 1);
                // A shader disposes the blend textures it was given and skips those left unset.
                TerrainShader shader = new TerrainShader(g.Content.Load<Effect>("terrainShader"));
                Texture2D[] blends = Enumerable.Range(0, 3).Select(n => new Texture2D(g.GraphicsDevice, 1, 1, 1, TextureUsage.None, SurfaceFormat.Color)).ToArray();
                shader.RedTexture = blends[0];
                shader.GreenTexture = blends[1];
                shader.BlueTexture = blends[2];
                shader.Dispose();
                // Disposing the shader disposes all three blend textures it was given.
                Assert.All(blends, blend => Assert.True(blend.IsDisposed));
            }))
            {
                game.Run();
            }
        }

        [Fact]
        public void GetHeightExInterpolatesTheHeightMap()
        {
            WithTerrain((terrain, camera) =>
            {
                // (70, 90) at a spacing of 10 is exactly pixel (7, 9); the result is its red value
                // × 3.
                Assert.Equal(Height(7, 9) * 3f, terrain.GetHeightEx(70, 90), 3);
                // x = 75 lies halfway between columns 7 and 8, so the result is their average.
                Assert.Equal((Height(7, 9) + Height(8, 9)) / 2f * 3f, terrain.GetHeightEx(75, 90), 3);
                // The middle of the cell averages all four corners.
                Assert.Equal((Height(7, 9) + Height(8, 9) + Height(7, 10) + Height(8, 10)) / 4f * 3f, terrain.GetHeightEx(75, 95), 3);
                // Coordinates below zero give the corner pixel (0, 0).
                Assert.Equal(Height(0, 0) * 3f, terrain.GetHeightEx(-40, -40), 3);
                // x = 5000 is past the map's 1280, so the last column, 128, is used; z = 300 gives
                // row 30.
                Assert.Equal(Height(Size - 1, 30) * 3f, terrain.GetHeightEx(5000, 300), 3);
            });
        }
    }
}
