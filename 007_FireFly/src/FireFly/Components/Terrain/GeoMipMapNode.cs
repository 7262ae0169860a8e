/*
 * Builds one terrain patch of a quadtree over a heightmap that is split into block vertex arrays.
 * The constructor derives the patch size and vertex spacing from its depth. It then picks the
 * vertex block the patch reads from, along with the offsets that turn global grid coordinates into
 * indices inside that block. With those set, it walks the patch cell by cell nine times, once per
 * stitching variant, collecting triangle indices and recording the lowest and highest vertex
 * heights it visits. The bounding box is built last from that height range, and at draw time
 * CopyIndices copies the variant picked by StitchingVersion into a shared per-block index array.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Firefly.Collections;

namespace Firefly.Components.Terrain
{
    /// <summary>
    /// One quadtree patch. It records which vertex block it draws from and builds nine index lists,
    /// one for each stitching variant (QuadPosition). It also tracks the min and max height of the
    /// vertices it reads, which are used for its bounding box.
    /// </summary>
    public class GeoMipMapNode : IGeoMipMapNode
    {
        /// <summary>
        /// Subtracted from every global i before a local index is computed; zero when the patch
        /// reads from the overview block.
        /// </summary>
        private int _vertexBufferXOffset;
        private int _vertexBufferYOffset;
        /// <summary>
        /// Number of patches per side at this depth, used only to derive Scale.
        /// </summary>
        private int _nodeLevel;
        /// <summary>
        /// Divisor applied to every local index after the offsets are removed; 1 for a regular
        /// block, so the division then changes nothing.
        /// </summary>
        private int _rootScale;
        /// <summary>
        /// Both heights are updated only while the index lists are built and are read once
        /// afterwards by InitializeBoundingBox.
        /// </summary>
        private float _minHeight;
        private float _maxHeight;

        /// <summary>
        /// Holds the length of the longest of the nine index lists, not the length of the variant
        /// currently selected.
        /// </summary>
        public int RenderedIndicesCount 
        {
            get { return _renderedIndicesCount; }
            protected set { _renderedIndicesCount = value; }
        }
        private int  _renderedIndicesCount;
        /// <summary>
        /// Ratio between this patch's step and a coarser neighbour's. Edge seams join every second
        /// vertex.
        /// </summary>
        private int  _stitchingFactor = 2;

        /// <summary>
        /// normalStore is read with global grid coordinates, while vertices is read through
        /// block-local indices with slot 0 as the overview; both are passed by ref but only read.
        /// size is the block side width, and patchSize is the number of vertices per patch side.
        /// </summary>
        public GeoMipMapNode(int horizontalWidth, int horizontalDepth, 
                             ref Vector3[,] normalStore, int patchSize, 
                             int size, int terrainScale, int depth, 
                             Vector2 position, IGeoMipMapNode parent, 
                             ref VertexPosition[][] vertices)
        {
            HorizontalWidth = horizontalWidth;
            // Vertex counts of the whole map; the worked examples in this class assume 257 per
            // side.
            HorizontalDepth = horizontalDepth;
            // Selects Indices[0] until a caller changes it.
            StitchingVersion = 0;

            Position = position;
            Parent   = parent;
            Status   = 0;

            // Patches per side at this depth. Example: depth 2 gives 4, so with HorizontalDepth
            // 257 Scale is 256 / 4 + 1 = 65 vertices and, with patchSize 17, Step is 64 / 16 = 4.
            _nodeLevel = (int)Math.Pow(2, depth);
            Scale      = (HorizontalDepth - 1) / _nodeLevel + 1;
            // Integer division. Example: depth 0 with 257 and patchSize 17 gives Scale 257 and
            // Step 256 / 16 = 16, so the root patch samples every 16th vertex.
            Step       = (Scale - 1) / (patchSize - 1);

            // One slot per stitching variant, indexed by the int value of QuadPosition that the
            // loop in InitializeIndiceArrays compares z against.
            Indices               = new int[9][];
            Depth                 = depth;
            
            // Starting values before any vertex is read. Heights outside 0..10000 still update
            // them, because every vertex read is compared against both.
            _minHeight            = 10000;
            _maxHeight            = 0;

            // Must run before the index arrays are built, since those use VertexIndex, the buffer
            // offsets and _rootScale.
            InitializeVertexBuffer(size);
            // size is passed on as bufferSize, the row stride of local indices, so it has to be
            // the same block width that was used when the vertex arrays were filled.
            InitializeIndiceArrays(ref vertices, size, ref normalStore);
            // Must run after the index arrays are built, because those fill in _minHeight and
            // _maxHeight.
            InitializeBoundingBox(position, terrainScale);
        }

        /// <summary>
        /// Chooses the source block by the same block-number formula VertexMap uses, plus 1 for the
        /// overview slot. A patch wider than one block reads from block 0 instead.
        /// </summary>
        private void InitializeVertexBuffer(int bufferSize)
        {
            // Blocks in the whole map. Example: HorizontalDepth 257 and bufferSize 65 give (256 /
            // 64) squared = 16, so sqrtCount is 4.
            int count = (int)Math.Pow((HorizontalDepth - 1) / (bufferSize - 1), 2);
            int sqrtCount = (int)Math.Sqrt(count);

            // The +1 on each coordinate moves a patch that starts exactly on a block boundary into
            // the block on its far side. Example: Position (64, 0), width 257, sqrtCount 4 gives
            // floor(65 / 257 * 4) = 1 and floor(1 / 257 * 4) = 0, so the block is 1 + 0 * 4,
            // stored at slot 2. Position (192, 192) gives 3 + 3 * 4 + 1 = 16.
            VertexIndex = (int)(Math.Floor((float)(Position.X + 1)  / HorizontalWidth * sqrtCount) +
                                Math.Floor((float)(Position.Y + 1) / HorizontalDepth * sqrtCount) * sqrtCount) + 1;

            _rootScale = 1;

            // A patch that spans more vertices than one block holds cannot read from a single
            // block. Example with 257 and 65: depth 1 gives Scale 129, which is more than 65, so
            // it uses the overview; depth 2 gives Scale 65, which is not, so it uses a regular
            // block.
            if (Scale > bufferSize)
            {
                VertexIndex = 0;
                // Block 0 holds every _rootScale-th vertex, so local indices are divided by
                // _rootScale. Example: width 257, BufferSize 65 gives 4.
                _rootScale = (HorizontalWidth - 1) / (bufferSize - 1);

                // The overview block starts at global (0, 0), so there is nothing to subtract.
                _vertexBufferXOffset = 0;
                _vertexBufferYOffset = 0;
            }
            else
            {
                // The global vertex coordinates where this block starts, subtracted later to get
                // indices local to the block.
                _vertexBufferXOffset = ((VertexIndex - 1) % sqrtCount) * (bufferSize - 1);
                // Example: VertexIndex 2 with sqrtCount 4 and bufferSize 65 gives X offset (1 % 4)
                // * 64 = 64 and Y offset (1 / 4) * 64 = 0.
                _vertexBufferYOffset = (VertexIndex - 1) / sqrtCount * (bufferSize - 1);
            }
        }

        /// <summary>
        /// X and Z come from the patch position and Scale times terrainScale, and Y from the
        /// recorded height range. Example: Position (64, 0), Scale 65, terrainScale 2 gives X from
        /// 128 to 258 and Z from 0 to 130.
        /// </summary>
        private void InitializeBoundingBox(Vector2 position, int terrainScale)
        {
            // The height range only covers vertices visited with the index-building loop's bounds
            // and stride.
            BoundingBox = new BoundingBox(new Vector3((float)position.X * terrainScale, _minHeight, (float)position.Y * terrainScale),
                                          new Vector3((float)(position.X + Scale) * terrainScale,_maxHeight, 
                                                      (float)(position.Y + Scale) * terrainScale));
        }

        /// <summary>
        /// Builds the nine variants. Interior cells are the same in all nine. On an edge that
        /// matches the variant, cells are replaced by fans that join every second vertex to a
        /// coarser neighbour. Flat runs along a row are merged into one quad.
        /// </summary>
        private void InitializeIndiceArrays(ref VertexPosition[][] vertices, int bufferSize, ref Vector3[,] normalStore)
        {
            // Reset before the nine passes, so each pass can only raise it.
            RenderedIndicesCount = 0;
            // Each pass builds the full index list for one variant from scratch; the passes share
            // only the height range and RenderedIndicesCount.
            for (int z = 0; z < 9; z++)
            {
                List<int> tempIndex = new List<int>();
                Boolean mergeHoriz  = false;
                int x = 0;
                // Starts as the zero vector, so the first cell of a variant can only begin a merge
                // run if its own normals are also zero.
                Vector3 curNormal = new Vector3();

                // The loop stops one Step short of the far edge, because each cell also reads the
                // vertex at +Step in both directions.
                for (int j = (int)Position.Y; j < (int)Position.Y + (Scale - 1 - Step + 1); j += Step)
                {
                    // Example: Position.X 64, Scale 65, Step 4 gives i = 64, 68, ..., 124, which
                    // is 16 cells, each reaching to i + Step.
                    for (int i = (int)Position.X; i < (int)Position.X + (Scale - 1 - Step + 1); i += Step)
                    {
                        // Leaves out cells whose +Step or stitch reads would fall beyond the map.
                        if (j < HorizontalWidth - Step && i < HorizontalDepth - Step)
                        {
                            // A cell that a stitched edge covers with its fans is not drawn whole, even
                            // where the other edge through it is not stitched.
                            bool valid = false, stitched = false;
                            // Local index = (x - xOffset) + (y - yOffset) * bufferSize, divided by
                            // _rootScale for the overview block. Example: x 70, y 3, offsets 64
                            // and 0, bufferSize 65 gives 6 + 195 = 201.
                            if (vertices[VertexIndex][Math.Abs(i - _vertexBufferXOffset + (j - _vertexBufferYOffset)
                                                     * bufferSize) / _rootScale].Position.Y > _maxHeight)
                                _maxHeight = vertices[VertexIndex][Math.Abs(i - _vertexBufferXOffset + (j - _vertexBufferYOffset) 
                                                                      * bufferSize) / _rootScale].Position.Y;
                            if (vertices[VertexIndex][Math.Abs(i - _vertexBufferXOffset + (j - _vertexBufferYOffset) 
                                                                      * bufferSize) / _rootScale].Position.Y < _minHeight)
                                _minHeight = vertices[VertexIndex][Math.Abs(i - _vertexBufferXOffset + (j - _vertexBufferYOffset) 
                                                                      * bufferSize) / _rootScale].Position.Y;
                            // Left edge column. For left-stitched variants, one fan of up to three
                            // triangles covers two rows, so only rows on a multiple of Step * 2
                            // emit it, and the odd rows emit nothing.
                            if (i <= (int)Position.X)
                            {
                                    // For a variant with a left stitch, this cell is marked as
                                    // stitched and left for the fan. Otherwise valid becomes
                                    // !stitched, which is true here because the left test is the
                                    // first edge test to run.
                                    if (z == (int)QuadPosition.Left || z == (int)QuadPosition.LeftDown ||
                                        z == (int)QuadPosition.LeftUp)
                                    {
                                        valid = false;
                                        stitched = true;
                                        // The test uses global j, not j relative to the patch.
                                        // Example: Step 4 and Position.Y 64 give fans at j = 64,
                                        // 72, ..., and none at 68 or 76.
                                        if ((int)(j % (Step * _stitchingFactor)) == 0)
                                        {
                                            // The first triangle uses the outer edge from (i, j +
                                            // 2 Step) to (i, j) and the inner vertex (i + Step, j
                                            // + Step), so the midpoint (i, j + Step) on the edge
                                            // is never used and the edge matches a neighbour that
                                            // has half the resolution.
                                            tempIndex.Add(Math.Abs(i - _vertexBufferXOffset + (j + Step * 2 - _vertexBufferYOffset) * bufferSize) / _rootScale);
                                            tempIndex.Add(Math.Abs((i - _vertexBufferXOffset + Step + (j - _vertexBufferYOffset + Step) * bufferSize) / _rootScale));
                                            tempIndex.Add(Math.Abs(i - _vertexBufferXOffset + (j - _vertexBufferYOffset) * bufferSize) / _rootScale);
                                            // At the first row, the lower triangle is dropped
                                            // unless the bottom-left corner is also being
                                            // stitched.
                                            if (j != (int)Position.Y || z == (int)QuadPosition.LeftDown || z == (int)QuadPosition.Left)
                                            {
                                                // Lower triangle (i + Step, j + Step), (i + Step,
                                                // j), (i, j) fills the gap between the fan and the
                                                // row above.
                                                tempIndex.Add(Math.Abs((i - _vertexBufferXOffset + Step + (j - _vertexBufferYOffset + Step) * bufferSize) / _rootScale));
                                                tempIndex.Add(Math.Abs((i - _vertexBufferXOffset + Step + (j - _vertexBufferYOffset) * bufferSize) / _rootScale));
                                                tempIndex.Add(Math.Abs(i - _vertexBufferXOffset + (j - _vertexBufferYOffset) * bufferSize) / _rootScale);
                                            }
                                            // The same corner rule applies at the last stitched
                                            // row.
                                            if (j != (int)Position.Y + (Scale - 1) - Step * _stitchingFactor || z == (int)QuadPosition.LeftUp ||
                                                z == (int)QuadPosition.Left)
                                            {
                                                // Upper triangle (i + Step, j + Step), (i, j + 2
                                                // Step), (i + Step, j + 2 Step) fills the gap below
                                                // the fan, closing the two-row span.
                                                tempIndex.Add(Math.Abs((i - _vertexBufferXOffset + Step + (j - _vertexBufferYOffset + Step) * bufferSize) / _rootScale));
                                                tempIndex.Add(Math.Abs((i - _vertexBufferXOffset + (j - _vertexBufferYOffset + Step * 2) * bufferSize) / _rootScale));
                                                tempIndex.Add(Math.Abs((i - _vertexBufferXOffset + Step + (j - _vertexBufferYOffset + Step * 2) * bufferSize) / _rootScale));
                                            }
                                        }
                                    }
                                    else
                                        valid = !stitched;
                                }
                            // Right edge column, mirroring the left-edge fans.
                            if (i == (int)Position.X + (Scale - 1 - Step))
                            {
                                    // In a variant without a right stitch, valid becomes
                                    // !stitched, so a corner cell that the left fans already
                                    // claimed stays undrawn.
                                    if (z == (int)QuadPosition.Right || z == (int)QuadPosition.RightDown ||
                                        z == (int)QuadPosition.RightUp)
                                    {
                                        valid = false;
                                        stitched = true;
                                        if ((int)(j % (Step * _stitchingFactor)) == 0)
                                        {
                                            // Mirror of the left fan: the outer edge runs at
                                            // column i + Step from j to j + 2 Step, and the inner
                                            // vertex is (i, j + Step).
                                            tempIndex.Add(Math.Abs(i - _vertexBufferXOffset + (j - _vertexBufferYOffset + Step) * bufferSize) / _rootScale);
                                            tempIndex.Add(Math.Abs((i - _vertexBufferXOffset + Step + (j - _vertexBufferYOffset + Step * 2) * bufferSize) / _rootScale));
                                            tempIndex.Add(Math.Abs((i - _vertexBufferXOffset + Step + (j - _vertexBufferYOffset) * bufferSize) / _rootScale));
                                            if (j != (int)Position.Y || z == (int)QuadPosition.Right || z == (int)QuadPosition.RightDown)
                                            {
                                                // Triangle (i, j), (i, j + Step), (i + Step, j)
                                                // fills the part next to the fan at the start of the
                                                // span.
                                                tempIndex.Add(Math.Abs((i - _vertexBufferXOffset + (j - _vertexBufferYOffset) * bufferSize) / _rootScale));
                                                tempIndex.Add(Math.Abs((i - _vertexBufferXOffset + (j - _vertexBufferYOffset + Step) * bufferSize) / _rootScale));
                                                tempIndex.Add(Math.Abs((i - _vertexBufferXOffset + Step + (j - _vertexBufferYOffset) * bufferSize) / _rootScale));
                                            }
                                            if (j != (int)Position.Y + (Scale - 1) - Step * _stitchingFactor || z == (int)QuadPosition.Right
                                                || z == (int)QuadPosition.RightUp)
                                            {
                                                // Triangle (i + Step, j + 2 Step), (i, j + Step),
                                                // (i, j + 2 Step) fills the part next to the fan at
                                                // the end of the span.
                                                tempIndex.Add(Math.Abs((i - _vertexBufferXOffset + Step + (j - _vertexBufferYOffset + Step * 2) * bufferSize) / _rootScale));
                                                tempIndex.Add(Math.Abs((i - _vertexBufferXOffset + (j - _vertexBufferYOffset + Step) * bufferSize) / _rootScale));
                                                tempIndex.Add(Math.Abs((i - _vertexBufferXOffset + (j - _vertexBufferYOffset + Step * 2) * bufferSize) / _rootScale));
                                            }
                                        }
                                    }
                                    else
                                        valid = !stitched;
                                }
                            // Top edge row. The fans step along i instead of j.
                            if (j <= (int)Position.Y)
                            {
                                    // Top row cells. For a variant that is not Up, valid becomes
                                    // !stitched, so a corner cell already stitched by a left or
                                    // right fan stays undrawn.
                                    if (z == (int)QuadPosition.Up || z == (int)QuadPosition.LeftUp ||
                                        z == (int)QuadPosition.RightUp)
                                    {
                                        valid = false;
                                        stitched = true;
                                        // The stride test uses global i. Example: Step 4 and
                                        // Position.X 64 give fans at i = 64, 72, ..., each
                                        // spanning two cells.
                                        if ((int)(i % (Step * _stitchingFactor)) == 0)
                                        {
                                            // The outer edge runs along row j from i to i + 2
                                            // Step, with the inner vertex (i + Step, j + Step).
                                            tempIndex.Add(Math.Abs((i - _vertexBufferXOffset + Step + (j - _vertexBufferYOffset + Step) * bufferSize) / _rootScale));
                                            tempIndex.Add(Math.Abs(i - _vertexBufferXOffset + (Step * 2) + (j - _vertexBufferYOffset) * bufferSize) / _rootScale);
                                            tempIndex.Add(Math.Abs(i - _vertexBufferXOffset + (j - _vertexBufferYOffset) * bufferSize) / _rootScale);
                                            if (i != (int)Position.X || z == (int)QuadPosition.Up || z == (int)QuadPosition.RightUp)
                                            {
                                                // Triangle (i, j + Step), (i + Step, j + Step), (i,
                                                // j) fills the part next to the fan at the first
                                                // column of the span.
                                                tempIndex.Add(Math.Abs((i - _vertexBufferXOffset + (j - _vertexBufferYOffset + Step) * bufferSize) / _rootScale));
                                                tempIndex.Add(Math.Abs((i - _vertexBufferXOffset + Step + (j - _vertexBufferYOffset + Step) * bufferSize) / _rootScale));
                                                tempIndex.Add(Math.Abs(i - _vertexBufferXOffset + (j - _vertexBufferYOffset) * bufferSize) / _rootScale);
                                            }
                                            if (i != (int)Position.X + (Scale - 1) - Step * _stitchingFactor || z == (int)QuadPosition.Up ||
                                                z == (int)QuadPosition.LeftUp)
                                            {
                                                // Triangle (i + 2 Step, j), (i + Step, j + Step), (i
                                                // + 2 Step, j + Step) fills the part next to the fan
                                                // at the second column of the span.
                                                tempIndex.Add(Math.Abs((i - _vertexBufferXOffset + Step * 2 + (j - _vertexBufferYOffset) * bufferSize) / _rootScale));
                                                tempIndex.Add(Math.Abs((i - _vertexBufferXOffset + Step + (j - _vertexBufferYOffset + Step) * bufferSize) / _rootScale));
                                                tempIndex.Add(Math.Abs((i - _vertexBufferXOffset + (Step * 2) + (j - _vertexBufferYOffset + Step) * bufferSize) / _rootScale));
                                            }
                                        }
                                    }
                                    else
                                        valid = !stitched;
                                }
                            // Bottom edge row, mirroring the top edge.
                            if (j == (int)Position.Y + (Scale - 1 - Step))
                            {
                                    // The outer edge here is row j + Step, because j is the last
                                    // cell row and each cell reaches one Step further.
                                    if (z == (int)QuadPosition.Down || z == (int)QuadPosition.RightDown ||
                                        z == (int)QuadPosition.LeftDown)
                                    {
                                        valid = false;
                                        stitched = true;
                                        if ((int)(i % (Step * _stitchingFactor)) == 0)
                                        {
                                            // Fan triangle (i + 2 Step, j + Step), (i + Step, j),
                                            // (i, j + Step) joins the outer row at every second
                                            // vertex, using the inner vertex (i + Step, j).
                                            tempIndex.Add(Math.Abs((i - _vertexBufferXOffset + Step * 2 + (j - _vertexBufferYOffset + Step) * bufferSize) / _rootScale));
                                            tempIndex.Add(Math.Abs(i - _vertexBufferXOffset + Step + (j - _vertexBufferYOffset) * bufferSize) / _rootScale);
                                            tempIndex.Add(Math.Abs((i - _vertexBufferXOffset + (j - _vertexBufferYOffset + Step) * bufferSize) / _rootScale));
                                            if (i != (int)Position.X || z == (int)QuadPosition.Down || z == (int)
                                                QuadPosition.RightDown)
                                            {
                                                // Triangle (i + Step, j), (i, j), (i, j + Step)
                                                // fills the part next to the fan at the first column
                                                // of the span.
                                                tempIndex.Add(Math.Abs((i - _vertexBufferXOffset + Step + (j - _vertexBufferYOffset) * bufferSize) / _rootScale));
                                                tempIndex.Add(Math.Abs((i - _vertexBufferXOffset + (j - _vertexBufferYOffset) * bufferSize) / _rootScale));
                                                tempIndex.Add(Math.Abs((i - _vertexBufferXOffset + (j - _vertexBufferYOffset + Step) * bufferSize) / _rootScale));
                                            }
                                            if (i != (int)Position.X + (Scale - 1) - Step * _stitchingFactor || z == (int)QuadPosition.Down 
                                                || z == (int)QuadPosition.LeftDown)
                                            {
                                                // Triangle (i + Step, j), (i + 2 Step, j + Step), (i
                                                // + 2 Step, j) fills the part next to the fan at the
                                                // second column of the span.
                                                tempIndex.Add(Math.Abs((i - _vertexBufferXOffset + Step + (j - _vertexBufferYOffset) * bufferSize) / _rootScale));
                                                tempIndex.Add(Math.Abs((i - _vertexBufferXOffset + Step * 2 + (j - _vertexBufferYOffset + Step) * bufferSize) / _rootScale));
                                                tempIndex.Add(Math.Abs((i - _vertexBufferXOffset + Step * 2 + (j - _vertexBufferYOffset) * bufferSize) / _rootScale));
                                            }
                                        }
                                    }
                                    else
                                        valid = !stitched;
                                }
                            // Interior cells are always emitted as normal quads, whatever the
                            // variant.
                            if (i > (int)Position.X && j > (int)Position.Y
                                && i != (int)Position.X + (Scale - 1 - Step) && j != (int)Position.Y + (Scale - 1 - Step))
                                valid = true;
                            // Only cells that no stitched edge claimed reach this point. They are
                            // either merged into a run or emitted as a quad split into two
                            // triangles.
                            if (valid)
                            {
                                // normalStore is read with global i and j, not with the
                                // block-local index used for vertices.
                                Vector3 normal        = normalStore[i, j]; Vector3 nextNormal    = normalStore[i, j + Step];
                                Vector3 currVertex    = vertices[VertexIndex][Math.Abs(i - _vertexBufferXOffset + (j - _vertexBufferYOffset) * bufferSize) / _rootScale].Position;
                                Vector3 vertNextRow   = vertices[VertexIndex][Math.Abs(i - _vertexBufferXOffset + (j + Step - _vertexBufferYOffset) * bufferSize) / _rootScale].Position;
                                // Unit direction of the edge from (i, j) to (i + Step, j).
                                Vector3 vertNextCol   = vertices[VertexIndex][Math.Abs(i + Step - _vertexBufferXOffset + (j - _vertexBufferYOffset) * bufferSize) / _rootScale].Position - currVertex;
                                vertNextCol.Normalize();
                                // Unit direction of the edge from (i, j + Step) to (i + Step, j +
                                // Step).
                                Vector3 nxtVertIndNxt = vertices[VertexIndex][Math.Abs(i + Step - _vertexBufferXOffset + (j + Step - _vertexBufferYOffset) * bufferSize) / _rootScale].Position - vertNextRow;
                                nxtVertIndNxt.Normalize();
                                // Example: a normal of (0, 1, 0) crossed with (0, 0, 1) gives (1,
                                // 0, 0), which equals vertNextCol when both ends of the edge have
                                // the same height, because X grows with i. So a flat run satisfies
                                // the first merge condition.
                                Vector3 calcNormal    = Vector3.Cross(normal, Vector3.UnitZ);
                                calcNormal.Normalize();
                                Vector3 calcNxtNormal = Vector3.Cross(nextNormal, Vector3.UnitZ);
                                calcNxtNormal.Normalize();

                                // A cell continues a merge run when its normals match the run's
                                // normal and the edge directions agree with the direction derived
                                // from the normal. The second case handles normals parallel to Z,
                                // where the cross product is zero and normalizing it gives NaN.
                                // The run must end before the last two columns.
                                if ((curNormal == normal && curNormal == nextNormal &&
                                    vertNextCol == calcNormal && nxtVertIndNxt == calcNxtNormal &&
                                    i < (int)Position.X + (Scale - 1 - (Step * 2)))
                                || (curNormal == normal && curNormal == nextNormal &&
                                Single.IsNaN(calcNormal.Z) && vertNextCol.X == 1 && nxtVertIndNxt.X == 1 && 
                                i < (int)Position.X + (Scale - 1 - (Step * 2))))
                                {
                                    // Remembers where the run starts. Nothing is emitted until the
                                    // run ends.
                                    if (!mergeHoriz)
                                    {
                                        // Only the first matching cell sets x. Later matching
                                        // cells just extend the run, because nothing is written
                                        // until it ends.
                                        mergeHoriz = true;
                                        x = i;
                                        curNormal = normalStore[i, j + Step];
                                    }
                                }
                                else
                                {
                                    // The run ended, so one quad spanning from x to i - Step is
                                    // emitted, and then the current cell is emitted on its own.
                                    if (mergeHoriz)
                                    {
                                        // Example: x 68, Step 4, ending at i 80. The quad covers
                                        // columns 68 to 76, the current cell covers 80 to 84, and
                                        // the cell from 76 to 80 is added last. If the run began
                                        // at i - Step, the two quad triangles have zero width.
                                        mergeHoriz = false;
                                        tempIndex.Add(Math.Abs((x - _vertexBufferXOffset + (j - _vertexBufferYOffset) * bufferSize) / _rootScale));
                                        tempIndex.Add(Math.Abs((i - Step - _vertexBufferXOffset + (j + Step - _vertexBufferYOffset) * bufferSize) / _rootScale));
                                        tempIndex.Add(Math.Abs((i - Step - _vertexBufferXOffset + (j - _vertexBufferYOffset) * bufferSize) / _rootScale));
                                        tempIndex.Add(Math.Abs(x - _vertexBufferXOffset + (j + Step - _vertexBufferYOffset) * bufferSize) / _rootScale);
                                        tempIndex.Add(Math.Abs(i - Step - _vertexBufferXOffset + (j + Step - _vertexBufferYOffset) * bufferSize) / _rootScale);
                                        tempIndex.Add(Math.Abs(x - _vertexBufferXOffset + (j - _vertexBufferYOffset) * bufferSize) / _rootScale);

                                        // Height change along the (i, j) to (i + Step, j + Step)
                                        // diagonal; otherDifference is the change along the other
                                        // diagonal.
                                        float difference     = Math.Abs(vertices[VertexIndex][Math.Abs(i - _vertexBufferXOffset + (j - _vertexBufferYOffset) * bufferSize) / _rootScale].Position.Y 
                                                                      - vertices[VertexIndex][Math.Abs(i + Step - _vertexBufferXOffset + (j + Step - _vertexBufferYOffset) * bufferSize) / _rootScale].Position.Y);
                                        float otherDifference = Math.Abs(vertices[VertexIndex][Math.Abs(i + Step - _vertexBufferXOffset + (j - _vertexBufferYOffset) * bufferSize) / _rootScale].Position.Y 
                                                                      - vertices[VertexIndex][Math.Abs(i - _vertexBufferXOffset + (j + Step - _vertexBufferYOffset) * bufferSize) / _rootScale].Position.Y);

                                        // Splits the quad along the diagonal with the smaller
                                        // height difference, which follows the terrain shape more
                                        // closely.
                                        if (difference < otherDifference)
                                        {
                                            // Both triangles share the (i, j) to (i + Step, j +
                                            // Step) diagonal. Example: heights 0 at (i, j), 2 at
                                            // (i + Step, j + Step), 5 at (i + Step, j), and 1 at
                                            // (i, j + Step) give 2 against 4, so this split is
                                            // used. Equal differences go to the else branch.
                                            tempIndex.Add(Math.Abs(i - _vertexBufferXOffset + (j - _vertexBufferYOffset) * bufferSize) / _rootScale);
                                            tempIndex.Add(Math.Abs((i + Step - _vertexBufferXOffset + (j + Step - _vertexBufferYOffset) * bufferSize) / _rootScale));
                                            tempIndex.Add(Math.Abs((i + Step - _vertexBufferXOffset + (j - _vertexBufferYOffset) * bufferSize) / _rootScale));
                                            tempIndex.Add(Math.Abs(i - _vertexBufferXOffset + (j + Step - _vertexBufferYOffset) * bufferSize) / _rootScale);
                                            tempIndex.Add(Math.Abs((i + Step - _vertexBufferXOffset + (j + Step - _vertexBufferYOffset) * bufferSize) / _rootScale));
                                            tempIndex.Add(Math.Abs(i - _vertexBufferXOffset + (j - _vertexBufferYOffset) * bufferSize) / _rootScale);
                                        }
                                        else
                                        {
                                            // Both triangles share the (i, j + Step) to (i + Step,
                                            // j) diagonal.
                                            tempIndex.Add(Math.Abs(i - _vertexBufferXOffset + (j + Step - _vertexBufferYOffset) * bufferSize) / _rootScale);
                                            tempIndex.Add(Math.Abs((i + Step - _vertexBufferXOffset + (j - _vertexBufferYOffset) * bufferSize) / _rootScale));
                                            tempIndex.Add(Math.Abs(i - _vertexBufferXOffset + (j - _vertexBufferYOffset) * bufferSize) / _rootScale);
                                            tempIndex.Add(Math.Abs(i - _vertexBufferXOffset + (j + Step - _vertexBufferYOffset) * bufferSize) / _rootScale);
                                            tempIndex.Add(Math.Abs((i + Step - _vertexBufferXOffset + (j + Step - _vertexBufferYOffset) * bufferSize) / _rootScale));
                                            tempIndex.Add(Math.Abs((i + Step - _vertexBufferXOffset + (j - _vertexBufferYOffset) * bufferSize) / _rootScale));
                                        }
                                        // Emits the last merged cell, from i - Step to i, which
                                        // the quad ending at i - Step leaves out. This cell is
                                        // always split along its (i - Step, j + Step) to (i, j)
                                        // diagonal.
                                        tempIndex.Add(Math.Abs((i - Step - _vertexBufferXOffset + (j + Step - _vertexBufferYOffset) * bufferSize) / _rootScale));
                                        tempIndex.Add(Math.Abs((i - Step - _vertexBufferXOffset + Step + (j - _vertexBufferYOffset) * bufferSize) / _rootScale));
                                        tempIndex.Add(Math.Abs((i - Step - _vertexBufferXOffset + (j - _vertexBufferYOffset) * bufferSize) / _rootScale));
                                        tempIndex.Add(Math.Abs((i - Step - _vertexBufferXOffset + (j + Step - _vertexBufferYOffset) * bufferSize) / _rootScale));
                                        tempIndex.Add(Math.Abs((i - Step - _vertexBufferXOffset + Step + (j + Step - _vertexBufferYOffset) * bufferSize) / _rootScale));
                                        tempIndex.Add(Math.Abs((i - Step - _vertexBufferXOffset + (Step)+(j - _vertexBufferYOffset) * bufferSize) / _rootScale));
                                        // The next cell in the row is compared against this cell's
                                        // next-row normal.
                                        curNormal = normalStore[i, j + Step];
                                    }
                                    else
                                    {
                                        // Updated before emitting, so a run can begin at the next
                                        // cell if it has the same normals.
                                        curNormal = normalStore[i, j + Step];
                                        float difference     = Math.Abs(vertices[VertexIndex][Math.Abs(i - _vertexBufferXOffset + (j - _vertexBufferYOffset) * bufferSize) / _rootScale].Position.Y 
                                                                      - vertices[VertexIndex][Math.Abs(i + Step - _vertexBufferXOffset + (j + Step - _vertexBufferYOffset) * bufferSize) / _rootScale].Position.Y);
                                        float otherDifference = Math.Abs(vertices[VertexIndex][Math.Abs(i + Step - _vertexBufferXOffset + (j - _vertexBufferYOffset) * bufferSize) / _rootScale].Position.Y 
                                                                      - vertices[VertexIndex][Math.Abs(i - _vertexBufferXOffset + (j + Step - _vertexBufferYOffset) * bufferSize) / _rootScale].Position.Y);

                                        // The same diagonal choice as in the merged branch,
                                        // applied to a single cell.
                                        if (difference < otherDifference)
                                        {
                                            tempIndex.Add(Math.Abs(i - _vertexBufferXOffset + (j - _vertexBufferYOffset) * bufferSize) / _rootScale);
                                            tempIndex.Add(Math.Abs((i + Step - _vertexBufferXOffset + (j + Step - _vertexBufferYOffset) * bufferSize) / _rootScale));
                                            tempIndex.Add(Math.Abs((i + Step - _vertexBufferXOffset + (j - _vertexBufferYOffset) * bufferSize) / _rootScale));
                                            tempIndex.Add(Math.Abs(i - _vertexBufferXOffset + (j + Step - _vertexBufferYOffset) * bufferSize) / _rootScale);
                                            tempIndex.Add(Math.Abs((i + Step - _vertexBufferXOffset + (j + Step - _vertexBufferYOffset) * bufferSize) / _rootScale));
                                            tempIndex.Add(Math.Abs(i - _vertexBufferXOffset + (j - _vertexBufferYOffset) * bufferSize) / _rootScale);
                                        }
                                        else
                                        {
                                            tempIndex.Add(Math.Abs(i - _vertexBufferXOffset + (j + Step - _vertexBufferYOffset) * bufferSize) / _rootScale);
                                            tempIndex.Add(Math.Abs((i + Step - _vertexBufferXOffset + (j - _vertexBufferYOffset) * bufferSize) / _rootScale));
                                            tempIndex.Add(Math.Abs(i - _vertexBufferXOffset + (j - _vertexBufferYOffset) * bufferSize) / _rootScale);
                                            tempIndex.Add(Math.Abs(i - _vertexBufferXOffset + (j + Step - _vertexBufferYOffset) * bufferSize) / _rootScale);
                                            tempIndex.Add(Math.Abs((i + Step - _vertexBufferXOffset + (j + Step - _vertexBufferYOffset) * bufferSize) / _rootScale));
                                            tempIndex.Add(Math.Abs((i + Step - _vertexBufferXOffset + (j - _vertexBufferYOffset) * bufferSize) / _rootScale));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Variants differ in length. RenderedIndicesCount keeps the largest, which gives
                // the size that holds any of them.
                Indices[z] = new int[tempIndex.Count];
                // Example: if one variant has 1536 indices and another has 1470, the value stays
                // at 1536 whichever order they are built in.
                if(RenderedIndicesCount < tempIndex.Count )
                {
                    RenderedIndicesCount = tempIndex.Count;
                }
                // Indices[z] ends up with exactly tempIndex.Count entries, so the length of each
                // variant can be read from Indices[z].Length.
                int[] indiceToRender = tempIndex.ToArray();
                for (int i = 0; i < tempIndex.Count; i++)
                    Indices[z][i] = indiceToRender[i];
            }
        }
        /// <summary>
        /// Expected to be 0 to 8. Any other value makes the lookup in CopyIndices throw
        /// IndexOutOfRangeException.
        /// </summary>
        public int StitchingVersion { get; set; }
        /// <summary>
        /// Slot in the vertex block arrays: 0 is the overview, and 1 to Count are the regular
        /// blocks.
        /// </summary>
        public int VertexIndex      { get; set; } 
        /// <summary>
        /// Distance in global grid vertices between neighbouring vertices of this patch.
        /// </summary>
        public int Step             { get; set; }
        public int[][] Indices { get; protected set; }
        public short Status { get; set; }
        /// <summary>
        /// CopyIndices does not advance renderedIndices[VertexIndex]. The caller has to do that, or
        /// the next patch drawn from the same block will overwrite this one.
        /// </summary>
        public void CopyIndices(ref int[][] vertexIndices, ref int[] renderedIndices)
        {
            // Copies the active variant into the shared index array for this block, starting at
            // the offset the caller gives in renderedIndices. The destination must have room for
            // this many indices from that offset.
            Indices[StitchingVersion].CopyTo(vertexIndices[VertexIndex], renderedIndices[VertexIndex]);
        }

        /// <summary>
        /// Vertices per patch side, counting both shared edges.
        /// </summary>
        public int Scale              { get; protected set; }
        /// <summary>
        /// Computed once in the constructor from the height range found while the index lists were
        /// built.
        /// </summary>
        public BoundingBox BoundingBox       { get; protected set; }
        public float DistanceFromCamera      { get; set;       } 


        // in number of tiles that is rendered
        public int HorizontalWidth    { get; protected set; }
        public int HorizontalDepth    { get; protected set; }

        // Tree stuff
        public IQuadTreeNode LeftUpNode  { get; set; }
        /// <summary>
        /// None of the neighbour links are read in this class. The variant a patch draws depends
        /// only on what a caller stores in StitchingVersion.
        /// </summary>
        public IQuadTreeNode RightUpNode { get; set; }
        public IQuadTreeNode LeftDownNode { get; set; }
        public IQuadTreeNode RightDownNode { get; set; }
        public IQuadTreeNode UpNode      { get; set; }
        public IQuadTreeNode DownNode    { get; set; }
        public IQuadTreeNode LeftNode    { get; set; }
        public IQuadTreeNode RightNode   { get; set; }
        /// <summary>
        /// Depth 0 is the root, whose Scale equals HorizontalDepth, so the whole map is one patch.
        /// </summary>
        public int Depth                 { get; protected set; }

        public INode Parent              { get; set; }
        public Vector2 Position          { get; set;       } // 2D position in quad tree
        /// <summary>
        /// Only Position is replaced. BoundingBox, VertexIndex, the offsets and Indices keep the
        /// values computed from the position given to the constructor.
        /// </summary>
        public void SetPosition(float x, float y)
        {
            Position = new Vector2(x, y);
        } 

        /// <summary>
        /// Only the index lists are released. Calling CopyIndices afterwards throws
        /// NullReferenceException.
        /// </summary>
        public void Dispose()
        {
            Indices = null;
        }
    }
}
