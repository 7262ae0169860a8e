/*
 * Draws one textured quad as two triangles over four vertices held in user memory, with no vertex
 * buffer on the device. LoadContent must run before Draw, because it builds the vertex
 * declaration, the vertex array with fixed texture coordinates and the index list. Draw then sets
 * the corner positions and submits them.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Firefly.Framework;
using System.Timers;
using XNA = Microsoft.Xna.Framework;

namespace Firefly.Components
{
	public sealed class QuadRenderComponent : Drawable3DBase
	{
		VertexDeclaration _vertexDeclaration;
		VertexPositionTexture[] _vertexBuffer;
		short[] _indexBuffer;
	
		public QuadRenderComponent() : base ()
		{
			;
		}
	
		public override void LoadContent ()
		{
			_vertexDeclaration = new VertexDeclaration(Engine.GraphicsDevice, VertexPositionTexture.VertexElements);

            	// Positions start at zero and are set in Draw; the texture coordinates stay fixed,
            	// from (1,1) at vertex 0 round to (1,0) at vertex 3.
            	_vertexBuffer  = new VertexPositionTexture[]
			{
            			new VertexPositionTexture(new Vector3(0,0,0), new Vector2(1,1)),
                    		new VertexPositionTexture(new Vector3(0,0,0), new Vector2(0,1)),
                    		new VertexPositionTexture(new Vector3(0,0,0), new Vector2(0,0)),
                    		new VertexPositionTexture(new Vector3(0,0,0), new Vector2(1,0)),
			};
			
			// Triangles 0-1-2 and 2-3-0 share the diagonal from vertex 0 to vertex 2.
			_indexBuffer = new short[] { 0, 1, 2, 2, 3, 0 };
		}
		
		public override void UnloadContent ()
		{
            		if (_vertexDeclaration != null)
                		_vertexDeclaration.Dispose();
            
            		// Only the declaration is a device resource; the vertex and index arrays are
            		// plain memory and are left as they are.
            		_vertexDeclaration = null;
		}
		
		public override void Draw (GameTime gameTime)
		{
			if (Visible) {
							
				Vector2 upperLeft = -Vector2.One;
				
				Engine.GraphicsDevice.VertexDeclaration = _vertexDeclaration;
				
				// Corners span -1 to 1 on X and Y at Z 0: vertex 0 is (1,-1), vertex 1 is (-1,-1),
				// vertex 2 is (-1,1) and vertex 3 is (1,1).
				_vertexBuffer[0].Position.X = XNA.Vector2.One.X;
				_vertexBuffer[0].Position.Y = upperLeft.Y;
				
				_vertexBuffer[1].Position.X = upperLeft.X;
				_vertexBuffer[1].Position.Y = upperLeft.Y;
				
				_vertexBuffer[2].Position.X = upperLeft.X;
				_vertexBuffer[2].Position.Y = XNA.Vector2.One.Y;
				
				_vertexBuffer[3].Position.X = XNA.Vector2.One.X;
				_vertexBuffer[3].Position.Y = XNA.Vector2.One.Y;
				
				// Reads four vertices from offset 0 and draws two triangles from the six indices.
				Engine.GraphicsDevice.DrawUserIndexedPrimitives<VertexPositionTexture>(
					PrimitiveType.TriangleList, 
					_vertexBuffer, 
					0, 
					4, 
					_indexBuffer, 
					0, 
					2);

				base.Draw(gameTime);
			}
		}
	}
}
