/*
 * Builds triangle-list index arrays for one square patch of a heightmap terrain, in nine versions:
 * version 0 draws every edge at the patch's own spacing, and the eight STITCH_ versions thin one
 * edge, or two adjacent edges, to every second vertex. The constructor derives the patch's span
 * and spacing from its tree depth, picks the shared vertex buffer and that buffer's origin, walks
 * every quad once per version, then sizes a bounding box from the heights seen in that walk. Runs
 * of quads with matching normals and edge directions merge into rectangles, and other quads split
 * along the flatter diagonal. CopyIndices copies the version named by StitchingVersion into the
 * caller's per-buffer array.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Firefly;
using Firefly.Collections;
using Firefly.ExtensionMethods;
using Firefly.Framework;
using Array = System.Array;

namespace Firefly.Entities.Terrain.GeoMipMap
{
    /// <summary>
    /// Holds the precomputed index arrays for one patch, together with the spatial and quadtree
    /// members that ITerrainNode requires.
    /// </summary>
    public class TerrainNode : ITerrainNode
    {
        /// <summary>
        /// Positions in Indices of the stitched versions; position 0 is the version with no
        /// stitched edge. A two-edge name stitches both edges it lists, e.g. STITCH_LEFTDOWN (7)
        /// stitches the left and bottom edges.
        /// </summary>
        private const int STITCH_UP = 1;
        private const int STITCH_RIGHT = 2;
        private const int STITCH_DOWN = 3;
        private const int STITCH_LEFT = 4;
        private const int STITCH_RIGHTUP = 5;
        private const int STITCH_RIGHTDOWN = 6;
        private const int STITCH_LEFTDOWN = 7;
        private const int STITCH_LEFTUP = 8;

        /// <summary>
        /// Origin of this patch's vertex buffer in heightmap coordinates, subtracted from Hx and Hy
        /// before a local index is formed. Both stay 0 for buffer 0.
        /// </summary>
        private int _vertexBufferXOffset;
        private int _vertexBufferYOffset;
        /// <summary>
        /// 2^depth; the heightmap side is split into this many spans at this depth.
        /// </summary>
        private int _nodeLevel;
        /// <summary>
        /// Divisor applied to every computed local index: 1 for a tile buffer, larger when the
        /// patch reads the reduced whole-terrain buffer 0.
        /// </summary>
        private int _rootScale;
        /// <summary>
        /// Start as the sentinels 10000 and 0 and are narrowed while the indices are built. A patch
        /// whose sampled heights are all above 10000 keeps 10000 as its minimum, and one whose
        /// heights are all below 0 keeps 0 as its maximum.
        /// </summary>
        private float _minHeight;
        private float _maxHeight;
        /// <summary>
        /// Largest index count among the nine versions, updated after each version is built.
        /// </summary>
        private int _renderedIndicesCount;

        public int RenderedIndicesCount
        {
            get { return _renderedIndicesCount; }
            protected set { _renderedIndicesCount = value; }
        }

        /// <summary>
        /// Ratio between this patch's Step and the coarser spacing on a stitched edge; stitched
        /// edges start a fan only every Step * 2 heightmap units.
        /// </summary>
        private int _stitchingFactor = 2;

        /// <summary>
        /// vertices and normalStore are only read here. size is the side length in vertices of each
        /// shared vertex buffer, and patchSize is the side length in vertices of this patch's mesh.
        /// </summary>
        public TerrainNode(int horizontalWidth, int horizontalDepth, ref Vector3[,] normalStore, int patchSize, int size, int terrainScale, int depth, Vector2 position, ITerrainNode parent, ref VertexPosition[][] vertices)
        {
            HorizontalWidth = horizontalWidth;
            HorizontalDepth = horizontalDepth;

            StitchingVersion = 0;
            Position = position;
            Parent = parent;
            Status = 0;

            // Worked example: HorizontalDepth 257 and depth 2 give _nodeLevel 4 and ScaleFactor
            // 256 / 4 + 1 = 65 heightmap vertices per side. With patchSize 17, Step = 64 / 16 = 4,
            // so the patch samples every 4th heightmap vertex. The divisions truncate, so spans
            // come out even only when the sides minus one divide evenly.
            _nodeLevel = (int)Math.Pow(2, depth);
            ScaleFactor = ((HorizontalDepth - 1) / _nodeLevel) + 1;
            Step = (ScaleFactor - 1) / (patchSize - 1);

            // One array per version, indexed 0 to 8 by the STITCH_ constants.
            Indices = new int[9][];

            Depth = depth;

            _minHeight = 10000.0f;
            _maxHeight = 0.0f;

            // Order matters: the index build needs VertexIndex, the buffer offsets and _rootScale
            // from InitializeVertexBuffer, and the bounding box needs the height range gathered by
            // the index build.
            InitializeVertexBuffer(size);
            InitializeIndiceArrays(ref vertices, size, ref normalStore);
            InitializeBoundingBox(position, terrainScale);
        }

        /// <summary>
        /// Tile buffers 1 and up cover the heightmap in a sqrtScalar by sqrtScalar grid. Each tile
        /// is bufferSize vertices across, and its origin is a multiple of bufferSize - 1, so
        /// neighbouring tiles share one row or column. Buffer 0 has origin 0 and is read with a
        /// stride of _rootScale.
        /// </summary>
        private void InitializeVertexBuffer(int bufferSize)
        {
            // Tiles per side, squared; the division is an integer division done before squaring.
            // Example: HorizontalDepth 257 and bufferSize 129 give 256 / 128 = 2, so scalar is 4
            // and sqrtScalar is 2.
            var scalar = (int) Math.Pow((HorizontalDepth - 1) / (bufferSize - 1),2);
            var sqrtScalar = (int) Math.Sqrt(scalar);

            // Row-major tile number plus one, so tiles count from 1 and 0 stays free for the
            // whole-terrain buffer. Example with width 257 and sqrtScalar 2: Position (128, 0)
            // gives floor(129 / 257 * 2) = 1 and floor(1 / 257 * 2) = 0, so VertexIndex = 1 + 0 +
            // 1 = 2. The + 1 on the coordinates pushes a position on a shared tile boundary into
            // the higher tile.
            VertexIndex = (int)(Math.Floor((Position.X + 1) / HorizontalWidth * sqrtScalar) + (Math.Floor((Position.Y + 1) / HorizontalDepth * sqrtScalar) * sqrtScalar)) + 1;
            _rootScale = 1;

            // A patch wider than one tile (e.g. ScaleFactor 257 against bufferSize 129) reads
            // buffer 0 instead; width 257 then gives _rootScale 256 / 128 = 2.
            if (ScaleFactor > bufferSize)
            {
                VertexIndex = 0;
                _rootScale = (HorizontalWidth - 1) / (bufferSize - 1);
                _vertexBufferXOffset = 0;
                _vertexBufferYOffset = 0;
                return;
            }
          
            // The tile's column and row within the grid, times the tile stride bufferSize - 1.
            // VertexIndex 2 in a 2 by 2 grid of 129-wide tiles gives offsets (128, 0).
            _vertexBufferXOffset = ((VertexIndex - 1) % sqrtScalar) * (bufferSize -1);
            _vertexBufferYOffset = ((VertexIndex - 1) / (sqrtScalar)) * (bufferSize-1);
        }

        /// <summary>
        /// X and Z run from Position to Position + ScaleFactor, both times terrainScale, while Y
        /// takes the raw height range. Example: Position.X 128, ScaleFactor 65 and terrainScale 2
        /// give X from 256 to 386.
        /// </summary>
        private void InitializeBoundingBox(Vector2 position, int terrainScale)
        {
            BoundingBox = new BoundingBox(new Vector3(position.X * terrainScale, _minHeight, position.Y * terrainScale), new Vector3((position.X + ScaleFactor) * terrainScale, _maxHeight, (position.Y + ScaleFactor) * terrainScale));
        }

        /// <summary>
        /// For each version, walks the patch's quads row by row (Hy outer, Hx inner) in steps of
        /// Step. For each quad it decides whether an edge stitch emits a fan, whether the quad is
        /// drawn plainly, or whether it joins a merged run, and appends buffer-local indices, three
        /// per triangle.
        /// </summary>
        private void InitializeIndiceArrays(ref VertexPosition[][] vertices, int bufferSize, ref Vector3[,] normalStore)
        {
            RenderedIndicesCount = 0;

            // Each version is built from scratch; the height range is sampled again on every pass
            // and comes out the same each time.
            for (var i = 0; i < 9; i++)
            {
                var indices = new List<int>();

                var minus = false;
                var lastVal = 0;
                Vector3 lastNormal = new Vector3();

                // Hy and Hx are each quad's lower-left corner and stop at the last quad start,
                // ScaleFactor - 1 - Step past Position. With ScaleFactor 65 and Step 4 that is 0,
                // 4, ..., 60 relative to Position: 16 quads per side, whose far corners reach
                // offset 64.
                for (var Hy = (int)Position.Y; Hy < (int)Position.Y + ((ScaleFactor - 1) - Step) + 1; Hy+= Step)
                {
                    for (var Hx = (int)Position.X; Hx < (int)Position.X + ((ScaleFactor - 1) - Step) + 1; Hx+= Step)
                    {
                        //Let's no check the outter edge, as we can't make a triangle from them
                        if (Hy < HorizontalWidth - Step && Hx < HorizontalDepth - Step)
                        {
                            var valid = false;
                            var stitched = false;

                            // Every index uses (Hx - _vertexBufferXOffset) + (Hy -
                            // _vertexBufferYOffset) * bufferSize, divided by _rootScale. Example:
                            // Hx 136, Hy 4, offsets (128, 0) and bufferSize 129 give 8 + 4 * 129 =
                            // 524. In buffer 0 with _rootScale 2, Hx = Hy = 64 give (64 + 64 *
                            // 129) / 2 = 4160, which is column 32, row 32. Only the corner (Hx,
                            // Hy) feeds the height range, and a new maximum is not also tested
                            // against the minimum.
                            if (vertices[VertexIndex][Math.Abs(Hx - _vertexBufferXOffset + ((Hy - _vertexBufferYOffset) * bufferSize))/_rootScale].Position.Y > _maxHeight)
                                _maxHeight = vertices[VertexIndex][ Math.Abs(Hx - _vertexBufferXOffset + ((Hy - _vertexBufferYOffset) * bufferSize))/_rootScale].Position.Y;
                            else
                            {
                                if (vertices[VertexIndex][ Math.Abs(Hx - _vertexBufferXOffset + ((Hy - _vertexBufferYOffset) * bufferSize))/_rootScale].Position.Y < _minHeight)
                                    _minHeight = vertices[VertexIndex][ Math.Abs(Hx - _vertexBufferXOffset + ((Hy - _vertexBufferYOffset) * bufferSize))/_rootScale].Position.Y;
                            }

                            #region Edge testcases
                                #region Left Edge testcases
                                // Stitched edges skip every second vertex so they match a
                                // neighbour with twice the Step. Only quads at an even multiple of
                                // Step * 2 emit, and each emits a fan covering itself and the next
                                // quad. The odd quad emits nothing, because valid stays
                                // false.
                                if(Hx <= (int)Position.X)
                                {
                                    if (i == STITCH_LEFT || i == STITCH_LEFTDOWN || i == STITCH_LEFTUP)
                                    {
                                        // A stitched edge clears any valid set by an earlier
                                        // edge test for this quad, whether or not this quad emits a
                                        // fan. That way a corner quad handled by a stitched edge is
                                        // not also drawn as a regular quad.
                                        valid = false;
                                        stitched = true;
                                        // Hy is an absolute heightmap coordinate, so which rows
                                        // start a fan depends on Position.Y as well; with Step 4 a
                                        // fan starts wherever Hy is divisible by 8. The first
                                        // triangle covers the pair's left side from (Hx, Hy) to
                                        // (Hx, Hy + 2 * Step), skipping the vertex at Hy + Step.
                                        if (Hy % (Step * _stitchingFactor) == 0)
                                        {

                                            indices.Add(Math.Abs((Hx - _vertexBufferXOffset) + (((Hy - _vertexBufferYOffset + (Step * _stitchingFactor)) * bufferSize)))/_rootScale);
                                            indices.Add(Math.Abs((Hx - _vertexBufferXOffset) + Step + ((Hy - _vertexBufferYOffset + (Step)) * bufferSize))/_rootScale);
                                            indices.Add(Math.Abs((Hx - _vertexBufferXOffset) + ((Hy - _vertexBufferYOffset) * bufferSize))/_rootScale);

                                            // Lower-right half of the first quad. In the bottom
                                            // row it is left out for STITCH_LEFTDOWN, because the
                                            // bottom edge's large triangle already covers that
                                            // half of the corner quad.
                                            if (Hy != (int)Position.Y || i == STITCH_LEFTUP || i == STITCH_LEFT)
                                            {
                                                indices.Add(Math.Abs((Hx - _vertexBufferXOffset) + Step + (((Hy - _vertexBufferYOffset) + Step) * bufferSize))/_rootScale);
                                                indices.Add(Math.Abs((Hx - _vertexBufferXOffset) + Step + ((Hy - _vertexBufferYOffset) * bufferSize))/_rootScale);
                                                indices.Add(Math.Abs((Hx - _vertexBufferXOffset) + ((Hy - _vertexBufferYOffset) * bufferSize))/_rootScale);
                                            }

                                            // Upper-right half of the second quad. In the top fan
                                            // row it is left out for STITCH_LEFTUP, because the
                                            // top edge's large triangle covers it there.
                                            if (Hy != (int)Position.Y + (ScaleFactor - 1) - (Step * _stitchingFactor) || i == STITCH_LEFTDOWN || i == STITCH_LEFT)
                                            {
                                                indices.Add(Math.Abs((Hx - _vertexBufferXOffset) + Step + (((Hy - _vertexBufferYOffset) + Step) * bufferSize))/_rootScale);
                                                indices.Add(Math.Abs((Hx - _vertexBufferXOffset) + (((Hy - _vertexBufferYOffset) + Step *_stitchingFactor ) * bufferSize))/_rootScale);
                                                indices.Add(Math.Abs((Hx - _vertexBufferXOffset) + Step + (((Hy - _vertexBufferYOffset) + Step *_stitchingFactor ) * bufferSize))/_rootScale);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Edge not stitched in this variant, so the quad is drawn
                                        // normally unless another edge stitched it.
                                        valid = !stitched;
                                    }
                                }
                                #endregion

                                #region Right Edge testcases
                                // Mirror of the left edge on the last quad column. The large
                                // triangle runs up the right side from (Hx + Step, Hy) to (Hx +
                                // Step, Hy + 2 * Step) with its apex at (Hx, Hy + Step). The two
                                // smaller triangles fill the left halves, and the corner omissions
                                // follow the same rule for STITCH_RIGHTDOWN and STITCH_RIGHTUP.
                                if(Hx == (int)Position.X + ((ScaleFactor - 1) - Step))
                                {
                                    if (i == STITCH_RIGHTUP || i == STITCH_RIGHTDOWN || i == STITCH_RIGHT)
                                    {
                                        valid = false;
                                        stitched = true;
                                        if (Hy % (Step * _stitchingFactor) == 0)
                                        {

                                            indices.Add(Math.Abs((Hx - _vertexBufferXOffset) + ((Hy - _vertexBufferYOffset + (Step)) * bufferSize))/_rootScale);
                                            indices.Add(Math.Abs((Hx - _vertexBufferXOffset) + Step + ((Hy - _vertexBufferYOffset + (Step *_stitchingFactor) ) * bufferSize))/_rootScale);
                                            indices.Add(Math.Abs((Hx - _vertexBufferXOffset) + Step + ((Hy - _vertexBufferYOffset) * bufferSize))/_rootScale);

                                            if (Hy != (int)Position.Y || i == STITCH_RIGHT || i == STITCH_RIGHTUP)
                                            {
                                                indices.Add(Math.Abs((Hx - _vertexBufferXOffset) + ((Hy - _vertexBufferYOffset) * bufferSize))/_rootScale);
                                                indices.Add(Math.Abs((Hx - _vertexBufferXOffset) + ((Hy - _vertexBufferYOffset + (Step)) * bufferSize))/_rootScale);
                                                indices.Add(Math.Abs((Hx - _vertexBufferXOffset) + Step + ((Hy - _vertexBufferYOffset) * bufferSize))/_rootScale);
                                            }

                                            if (Hy != (int)Position.Y + (ScaleFactor - 1) - (Step * _stitchingFactor) || i == STITCH_RIGHT || i == STITCH_RIGHTDOWN)
                                            {
                                                indices.Add(Math.Abs((Hx - _vertexBufferXOffset) + Step + (((Hy - _vertexBufferYOffset) + (Step *_stitchingFactor) ) * bufferSize))/_rootScale);
                                                indices.Add(Math.Abs((Hx - _vertexBufferXOffset) + ((Hy - _vertexBufferYOffset + Step )* bufferSize))/_rootScale);
                                                indices.Add(Math.Abs((Hx - _vertexBufferXOffset) + ((Hy - _vertexBufferYOffset + (Step *_stitchingFactor) ) * bufferSize))/_rootScale);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        valid = !stitched;
                                    }
                                }
                                #endregion
                                #region Bottom Edge testcases
                                // Same scheme on the first quad row, keyed on Hx. The large
                                // triangle runs along the bottom from (Hx, Hy) to (Hx + 2 * Step,
                                // Hy) with its apex at (Hx + Step, Hy + Step), and the two smaller
                                // triangles fill the upper halves of the pair.
                                if(Hy <= (int)Position.Y)
                                {
                                    if (i == STITCH_RIGHTDOWN || i == STITCH_LEFTDOWN || i == STITCH_DOWN)
                                    {
                                        valid = false;
                                        stitched = true;
                                        if (Hx % (Step * _stitchingFactor) == 0)
                                        {

                                            indices.Add(Math.Abs((Hx - _vertexBufferXOffset + Step) + ((Hy - _vertexBufferYOffset + Step) * bufferSize))/_rootScale);
                                            indices.Add(Math.Abs((Hx - _vertexBufferXOffset + (Step *_stitchingFactor) ) + ((Hy - _vertexBufferYOffset) * bufferSize))/_rootScale);
                                            indices.Add(Math.Abs((Hx - _vertexBufferXOffset) + ((Hy - _vertexBufferYOffset) * bufferSize))/_rootScale);

                                            if (Hx != (int)Position.X || i == STITCH_DOWN || i == STITCH_RIGHTDOWN)
                                            {
                                                indices.Add(Math.Abs((Hx - _vertexBufferXOffset) + ((Hy - _vertexBufferYOffset + Step) * bufferSize))/_rootScale);
                                                indices.Add(Math.Abs((Hx - _vertexBufferXOffset) + Step + ((Hy - _vertexBufferYOffset + Step) * bufferSize))/_rootScale);
                                                indices.Add(Math.Abs((Hx - _vertexBufferXOffset) + ((Hy - _vertexBufferYOffset) * bufferSize))/_rootScale);
                                            }

                                            if (Hx != (int)Position.X + (ScaleFactor - 1) - (Step * _stitchingFactor) || i == STITCH_DOWN || i == STITCH_LEFTDOWN)
                                            {
                                                indices.Add(Math.Abs((Hx - _vertexBufferXOffset) + (Step *_stitchingFactor) + (((Hy - _vertexBufferYOffset) ) * bufferSize))/_rootScale);
                                                indices.Add(Math.Abs((Hx - _vertexBufferXOffset) + Step + ((Hy - _vertexBufferYOffset + Step) * bufferSize))/_rootScale);
                                                indices.Add(Math.Abs((Hx - _vertexBufferXOffset) + (Step *_stitchingFactor) + ((Hy - _vertexBufferYOffset + Step) * bufferSize))/_rootScale);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        valid = !stitched;
                                    }

                                }
                                #endregion
                                #region Top Edge testcases
                                // On the last quad row the large triangle runs along the top from
                                // (Hx, Hy + Step) to (Hx + 2 * Step, Hy + Step) with its apex at
                                // (Hx + Step, Hy), and the two smaller triangles fill the lower
                                // halves.
                                if(Hy == (int)Position.Y + ((ScaleFactor - 1) - (Step)))
                                {
                                    if (i == STITCH_LEFTUP || i == STITCH_UP || i == STITCH_RIGHTUP)
                                    {

                                        valid = false;
                                        stitched = true;
                                        if(Hx % (Step * _stitchingFactor) == 0)

                                        {

                                            indices.Add(Math.Abs((Hx - _vertexBufferXOffset) + (Step *_stitchingFactor) + ((Hy - _vertexBufferYOffset + (Step)) * bufferSize))/_rootScale);
                                            indices.Add(Math.Abs((Hx - _vertexBufferXOffset) + Step + ((Hy - _vertexBufferYOffset) * bufferSize))/_rootScale);
                                            indices.Add(Math.Abs((Hx - _vertexBufferXOffset) + ((Hy - _vertexBufferYOffset + (Step)) * bufferSize))/_rootScale);

                                            if (Hx != (int)Position.X || i == STITCH_UP || i == STITCH_RIGHTUP)
                                            {
                                            indices.Add(Math.Abs((Hx - _vertexBufferXOffset + Step) + ((Hy - _vertexBufferYOffset) * bufferSize))/_rootScale);
                                            indices.Add(Math.Abs((Hx - _vertexBufferXOffset) + ((Hy - _vertexBufferYOffset) * bufferSize))/_rootScale);
                                            indices.Add(Math.Abs((Hx - _vertexBufferXOffset) + ((Hy - _vertexBufferYOffset + (Step)) * bufferSize))/_rootScale);
                                            }

                                            if (Hx != (int)Position.X + (ScaleFactor - 1) - (Step *_stitchingFactor) || i == STITCH_UP || i == STITCH_LEFTUP)
                                            {
                                                indices.Add(Math.Abs((Hx - _vertexBufferXOffset) + Step + ((Hy - _vertexBufferYOffset) * bufferSize))/_rootScale);
                                                indices.Add(Math.Abs((Hx - _vertexBufferXOffset) + (Step *_stitchingFactor) + ((Hy - _vertexBufferYOffset + Step) * bufferSize))/_rootScale);
                                                indices.Add(Math.Abs((Hx - _vertexBufferXOffset) + (Step *_stitchingFactor) + ((Hy - _vertexBufferYOffset) * bufferSize))/_rootScale);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        valid = !stitched;
                                    }
                                }
                                #endregion
                                #region Normal testcases
                                // Quads touching no patch edge are drawn plainly in every version.
                                if(Hx > (int)Position.X && Hy > (int)Position.Y)
                                {
                                    if (Hx != (int)Position.X + ((ScaleFactor - 1) - Step) && Hy != (int)Position.Y + ((ScaleFactor - 1) - Step))
                                    {
                                        valid = true;
                                    }

                                }
                                #endregion
                            #endregion

                            // A quad that reaches this point either joins a run or is emitted as
                            // two triangles. The run test reads the normals at the quad's two left
                            // corners and the unit directions along its bottom edge (p3) and its
                            // top edge (p4).
                            if (valid)
                            {
                                Vector3 hsqrtTestNormal = normalStore[Hx, Hy];
                                Vector3 hsqrt2TestNormal = normalStore[Hx, Hy + Step];

                                var p1 = vertices[VertexIndex][Math.Abs(Hx - _vertexBufferXOffset + ((Hy - _vertexBufferYOffset) * bufferSize))/_rootScale].Position;
                                var p2 = vertices[VertexIndex][Math.Abs(Hx - _vertexBufferXOffset + (((Hy + Step) - _vertexBufferYOffset) * bufferSize))/_rootScale].Position;

                                var p3 = (vertices[VertexIndex][ Math.Abs((Hx + Step) - _vertexBufferXOffset + ((Hy - _vertexBufferYOffset) * bufferSize)) / _rootScale ].Position - p1);
                                p3.Normalize();

                                var p4 = (vertices[VertexIndex][Math.Abs((Hx + Step) - _vertexBufferXOffset + (((Hy + Step) - _vertexBufferYOffset) * bufferSize)) / _rootScale].Position - p2);
                                p4.Normalize();

                                // Vector3.Cross(n, UnitZ) is (n.Y, -n.X, 0); once normalized, it
                                // is the horizontal direction the edges must match for
                                // followsSlope.
                                var cross = Vector3.Cross(hsqrtTestNormal, Vector3.UnitZ);
                                cross.Normalize();

                                var cross2 = Vector3.Cross(hsqrt2TestNormal, Vector3.UnitZ);
                                cross2.Normalize();

                                // A quad extends a run when both left-corner normals equal
                                // lastNormal and its bottom and top edges point exactly along the
                                // matching cross directions. All of these are exact float
                                // comparisons. The column limit keeps the row's last two quads out
                                // of any run.
                                bool followsSlope = lastNormal == hsqrtTestNormal && lastNormal == hsqrt2TestNormal &&
                                    p3 == cross && p4 == cross2 && Hx < (int)Position.X + ((ScaleFactor - 1) - Step *2);
                                // Covers normals with zero X and Y: their cross product with UnitZ
                                // is the zero vector, and normalizing it divides by zero and gives
                                // NaN. For such normals, both edges must instead point exactly
                                // along +X, with p3.X and p4.X equal to 1.
                                bool split = (lastNormal == hsqrtTestNormal && lastNormal == hsqrt2TestNormal &&
                                    Single.IsNaN(cross.Z) && p3.X == 1.0f && p4.X == 1.0f && Hx < (int)Position.X + ((ScaleFactor - 1) - Step *2));

                                // The first matching quad opens a run and records its column in
                                // lastVal. Further matches emit nothing, and lastNormal keeps the
                                // value taken when the run opened.
                                if ( followsSlope || split)
                                {
                                    if (!minus)
                                    {
                                        minus = true;
                                        lastVal = Hx;
                                        lastNormal = normalStore[Hx, Hy + Step];
                                    }
                                }
                                else
                                {
                                    if (minus)
                                    {
                                        minus = false;

                                        // Closing a run emits a rectangle from column lastVal to
                                        // Hx - Step, then the run's last quad, then the current
                                        // quad. Example with Step 4: a run opened at Hx 8 and
                                        // matched again at 12 closes at 16 with the rectangle
                                        // 8..12, the quad 12..16 and the quad 16..20. A one-quad
                                        // run has lastVal = Hx - Step, so its rectangle's two
                                        // triangles have zero area.
                                        indices.Add(Math.Abs(lastVal - _vertexBufferXOffset + ((Hy - _vertexBufferYOffset) * bufferSize))/_rootScale );
                                        indices.Add(Math.Abs((Hx - Step) - _vertexBufferXOffset + (((Hy - _vertexBufferYOffset) + Step) * bufferSize))/_rootScale);
                                        indices.Add(Math.Abs((Hx - Step) - _vertexBufferXOffset + ((Hy - _vertexBufferYOffset) * bufferSize))/_rootScale);
                                        indices.Add(Math.Abs(lastVal - _vertexBufferXOffset + (((Hy - _vertexBufferYOffset) + Step) * bufferSize))/_rootScale);
                                        indices.Add(Math.Abs((Hx - Step) - _vertexBufferXOffset + (((Hy - _vertexBufferYOffset) + Step) * bufferSize))/_rootScale);
                                        indices.Add(Math.Abs(lastVal - _vertexBufferXOffset + ((Hy - _vertexBufferYOffset) * bufferSize))/_rootScale);

                                        var height0 = vertices[VertexIndex][Math.Abs(Hx - _vertexBufferXOffset + ((Hy - _vertexBufferYOffset) * bufferSize))/_rootScale];
                                        var height1 = vertices[VertexIndex][Math.Abs((Hx + Step) - _vertexBufferXOffset + ((Hy - _vertexBufferYOffset) * bufferSize))/_rootScale];
                                        var height3 = vertices[VertexIndex][Math.Abs(Hx - _vertexBufferXOffset + (((Hy - _vertexBufferYOffset) + Step) * bufferSize))/_rootScale];
                                        var height2 = vertices[VertexIndex][Math.Abs((Hx + Step) - _vertexBufferXOffset + (((Hy - _vertexBufferYOffset) + Step) * bufferSize))/_rootScale];

                                        // The current quad is split along the diagonal whose
                                        // corner heights differ less; a tie takes the (Hx, Hy +
                                        // Step) to (Hx + Step, Hy) diagonal. Example: heights 0 at
                                        // (Hx, Hy), 1 at (Hx + Step, Hy + Step), 5 at (Hx + Step,
                                        // Hy) and 0 at (Hx, Hy + Step) give d1H 1 and d2H 5, so
                                        // the shared edge runs from (Hx, Hy) to (Hx + Step, Hy +
                                        // Step).
                                        float d1H = Math.Abs(height0.Position.Y - height2.Position.Y);
                                        float d2H = Math.Abs(height1.Position.Y - height3.Position.Y);

                                        if(d1H < d2H)
                                        {
                                            indices.Add(Math.Abs(Hx - _vertexBufferXOffset + ((Hy - _vertexBufferYOffset) * bufferSize))/_rootScale);
                                            indices.Add(Math.Abs((Hx + Step) - _vertexBufferXOffset + (((Hy - _vertexBufferYOffset) + Step) * bufferSize))/_rootScale);
                                            indices.Add(Math.Abs((Hx + Step) - _vertexBufferXOffset + ((Hy - _vertexBufferYOffset) * bufferSize))/_rootScale);
                                            indices.Add(Math.Abs(Hx - _vertexBufferXOffset + (((Hy - _vertexBufferYOffset) + Step) * bufferSize))/_rootScale);
                                            indices.Add(Math.Abs((Hx + Step) - _vertexBufferXOffset + (((Hy - _vertexBufferYOffset) + Step) * bufferSize))/_rootScale);
                                            indices.Add(Math.Abs(Hx - _vertexBufferXOffset + ((Hy - _vertexBufferYOffset) * bufferSize))/_rootScale);
                                        }
                                        else
                                        {
                                            indices.Add(Math.Abs(Hx - _vertexBufferXOffset + (((Hy - _vertexBufferYOffset) + Step) * bufferSize))/_rootScale);
                                            indices.Add(Math.Abs((Hx + Step) - _vertexBufferXOffset + ((Hy - _vertexBufferYOffset) * bufferSize))/_rootScale);
                                            indices.Add(Math.Abs(Hx - _vertexBufferXOffset + ((Hy - _vertexBufferYOffset) * bufferSize))/_rootScale);
                                            indices.Add(Math.Abs(Hx - _vertexBufferXOffset + (((Hy - _vertexBufferYOffset) + Step) * bufferSize))/_rootScale);
                                            indices.Add(Math.Abs((Hx + Step) - _vertexBufferXOffset + (((Hy - _vertexBufferYOffset) + Step) * bufferSize))/_rootScale);
                                            indices.Add(Math.Abs((Hx + Step) - _vertexBufferXOffset + ((Hy - _vertexBufferYOffset) * bufferSize))/_rootScale);
                                        }

                                        // The run's last quad, from Hx - Step to Hx, is split
                                        // along the (Hx - Step, Hy + Step) to (Hx, Hy) diagonal
                                        // with no height test; (Hx - Step) + Step stands for Hx.
                                        indices.Add(Math.Abs((Hx - Step) - _vertexBufferXOffset + (((Hy - _vertexBufferYOffset) + Step) * bufferSize))/_rootScale);
                                        indices.Add(Math.Abs((Hx - Step) - _vertexBufferXOffset + Step + ((Hy - _vertexBufferYOffset) * bufferSize))/_rootScale);
                                        indices.Add(Math.Abs((Hx - Step) - _vertexBufferXOffset + ((Hy - _vertexBufferYOffset) * bufferSize))/_rootScale);
                                        indices.Add(Math.Abs((Hx - Step) - _vertexBufferXOffset + (((Hy - _vertexBufferYOffset) + Step) * bufferSize))/_rootScale);
                                        indices.Add(Math.Abs((Hx - Step) - _vertexBufferXOffset + Step + (((Hy - _vertexBufferYOffset) + Step) * bufferSize))/_rootScale);
                                        indices.Add(Math.Abs((Hx - Step) - _vertexBufferXOffset + Step + ((Hy - _vertexBufferYOffset) * bufferSize))/_rootScale);
                                        lastNormal = normalStore[Hx, Hy + Step];
                                    }
                                    else
                                    {
                                        // Each plainly drawn quad passes its upper-left normal to
                                        // the next quad's run test; the first quad of each version
                                        // compares against the zero vector.
                                        lastNormal = normalStore[Hx, Hy + Step];

                                        var h1 = vertices[VertexIndex][Math.Abs(Hx - _vertexBufferXOffset + ((Hy - _vertexBufferYOffset) * bufferSize))/_rootScale];
                                        var h2 = vertices[VertexIndex][Math.Abs((Hx + Step) - _vertexBufferXOffset + ((Hy - _vertexBufferYOffset) * bufferSize))/_rootScale];
                                        var h4 = vertices[VertexIndex][Math.Abs(Hx - _vertexBufferXOffset + (((Hy - _vertexBufferYOffset) + Step) * bufferSize))/_rootScale];
                                        var h3 = vertices[VertexIndex][Math.Abs((Hx + Step) - _vertexBufferXOffset + (((Hy - _vertexBufferYOffset) + Step) * bufferSize))/_rootScale];

                                        var d1H = Math.Abs(h1.Position.Y - h3.Position.Y);
                                        var d2H = Math.Abs(h2.Position.Y - h4.Position.Y);

                                        // Same flatter-diagonal rule as for the quad that closes a
                                        // run.
                                        if(d1H < d2H)
                                        {
                                            indices.Add(Math.Abs(Hx - _vertexBufferXOffset + ((Hy - _vertexBufferYOffset) * bufferSize))/_rootScale);
                                            indices.Add(Math.Abs((Hx + Step) - _vertexBufferXOffset + (((Hy - _vertexBufferYOffset) + Step) * bufferSize))/_rootScale);
                                            indices.Add(Math.Abs((Hx + Step) - _vertexBufferXOffset + ((Hy - _vertexBufferYOffset) * bufferSize))/_rootScale);
                                            indices.Add(Math.Abs(Hx - _vertexBufferXOffset + (((Hy - _vertexBufferYOffset) + Step) * bufferSize))/_rootScale);
                                            indices.Add(Math.Abs((Hx + Step) - _vertexBufferXOffset + (((Hy - _vertexBufferYOffset) + Step) * bufferSize))/_rootScale);
                                            indices.Add(Math.Abs(Hx - _vertexBufferXOffset + ((Hy - _vertexBufferYOffset) * bufferSize))/_rootScale);
                                        }
                                        else
                                        {
                                            indices.Add(Math.Abs(Hx - _vertexBufferXOffset + (((Hy - _vertexBufferYOffset) + Step) * bufferSize))/_rootScale);
                                            indices.Add(Math.Abs((Hx + Step) - _vertexBufferXOffset + ((Hy - _vertexBufferYOffset) * bufferSize))/_rootScale);
                                            indices.Add(Math.Abs(Hx - _vertexBufferXOffset + ((Hy - _vertexBufferYOffset) * bufferSize))/_rootScale);

                                            indices.Add(Math.Abs(Hx - _vertexBufferXOffset + (((Hy - _vertexBufferYOffset) + Step) * bufferSize))/_rootScale);
                                            indices.Add(Math.Abs((Hx + Step) - _vertexBufferXOffset + (((Hy - _vertexBufferYOffset) + Step) * bufferSize))/_rootScale);
                                            indices.Add(Math.Abs((Hx + Step) - _vertexBufferXOffset + ((Hy - _vertexBufferYOffset) * bufferSize))/_rootScale);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                Indices[i] = new int[indices.Count];
                // Keeps the largest count over the nine versions. A 16 by 16 quad patch drawn with
                // no runs and no stitching gives 16 * 16 * 6 = 1536.
                if (RenderedIndicesCount < indices.Count)
                {
                    RenderedIndicesCount = indices.Count;
                }
                Indices[i] = indices.ToArray();
            }

        }

        /// <summary>
        /// Selects which of the nine Indices arrays CopyIndices copies. It starts at 0, the version
        /// with no stitched edge, and has to stay within 0 to 8.
        /// </summary>
        public int StitchingVersion { get; set; }

        /// <summary>
        /// Which shared vertex buffer the indices refer to: 0 for the whole-terrain buffer, 1 and
        /// up for tiles.
        /// </summary>
        public int VertexIndex { get; set; }

        /// <summary>
        /// Heightmap vertices between neighbouring mesh vertices of this patch.
        /// </summary>
        public int Step { get; set; }

        /// <summary>
        /// Triangle-list indices, three per triangle, local to buffer VertexIndex.
        /// </summary>
        public int[][] Indices { get; protected set; }

        /// <summary>
        /// Set to 0 by the constructor and otherwise only stored here.
        /// </summary>
        public short Status { get; set; }

        /// <summary>
        /// Heightmap vertices per side of the patch, both edges included.
        /// </summary>
        public int ScaleFactor { get; set; }

        /// <summary>
        /// Copies the chosen version into vertexIndices[VertexIndex], starting at
        /// renderedIndices[VertexIndex]. The offset is read but not advanced here. A
        /// StitchingVersion outside 0 to 8, or a destination too short for the whole version,
        /// throws.
        /// </summary>
        public void CopyIndices(ref int[][] vertexIndices, ref int[] renderedIndices)
        {
            Indices[StitchingVersion].CopyTo(vertexIndices[VertexIndex], renderedIndices[VertexIndex]);
        }

        #region ISpatial2D Members

        /// <summary>
        /// Built once by the constructor from the heights sampled there; SetPosition does not
        /// rebuild it.
        /// </summary>
        public BoundingBox BoundingBox { get; protected set; }

        public float DistanceFromCamera { get; set; }

        public int HorizontalWidth { get; protected set; }

        public int HorizontalDepth { get; protected set; }

        #endregion
        #region ISpatialQuadTreeNode Members

        /// <summary>
        /// These quadtree links and the four in the next region are not set by the constructor and
        /// are only stored here.
        /// </summary>
        public IQuadTreeNode LeftUpNode { get; set; }

        public IQuadTreeNode RightUpNode { get; set; }

        public IQuadTreeNode LeftDownNode { get; set; }

        public IQuadTreeNode RightDownNode { get; set; }

        #endregion
        #region IQuadtreeNode Members

        public IQuadTreeNode UpNode { get; set; }

        public IQuadTreeNode DownNode { get; set; }

        public IQuadTreeNode LeftNode { get; set; }

        public IQuadTreeNode RightNode { get; set; }

        public int Depth { get; protected set; }

        #endregion
        #region INode Members

        /// <summary>
        /// Stored as given; the constructor receives it as an ITerrainNode.
        /// </summary>
        public INode Parent { get; set; }

        public Vector2 Position { get; set; }

        public float Rotation { get; set; }

        public Vector2 Scale { get; set; }

        /// <summary>
        /// Only replaces Position; the indices, buffer choice and bounding box built for the old
        /// position stay as they were.
        /// </summary>
        public void SetPosition(float x, float y)
        {
            this.Position = new Vector2(x, y);
        }

        #endregion
        #region IDisposable Members

        /// <summary>
        /// Drops the index arrays, after which CopyIndices throws.
        /// </summary>
        public void Dispose()
        {
            Indices = null;
        }

        #endregion
    }
}
