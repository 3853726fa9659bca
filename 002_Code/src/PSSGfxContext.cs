/*
 * Wraps the platform graphics context for the engine: the constructor reads the window size, fills
 * unset screen sizes in config, loads five embedded shaders and, depending on config, builds an
 * off-screen render target and a depth buffer. A frame runs StartBGDraw, which optionally clears
 * and then binds the screen with an orthographic projection, then any draw calls, then FinishDraw
 * to swap buffers; RenderToOffScreen can send later draws into the off-screen texture instead.
 * Every draw method multiplies the shared projection and view matrices by a per-call model matrix,
 * binds a shader and vertex buffer, enables alpha blending and draws. Projection and view are
 * shared state replaced by RenderToScreen, RenderToOffScreen or SetProjectionViewMatrices, so
 * whichever ran last applies to every later draw.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;


namespace GarnoLio
{
	public class PSSGfxContext
	{
		//Graphics Device for PSS
		private GraphicsContext			m_GfxContext;

		//Generic Shaders
		private ShaderProgram			m_TextureVertColorShader;
		/// <summary>
		/// Takes position and texture coordinate attributes plus a GlobalColor uniform at index 1;
		/// used by DrawQuad and the coloured DrawTexTriangles when alpha test is off.
		/// </summary>
		private ShaderProgram			m_TextureGlobalColorShader;
		/// <summary>
		/// Same bindings as m_TextureGlobalColorShader plus the AlphaTestEnable uniform at index 2;
		/// chosen only when alpha test is requested.
		/// </summary>
		private ShaderProgram			m_TextureGlobalColorShaderEx;
		/// <summary>
		/// Bound like m_TextureGlobalColorShader (uniforms 0 and 1); only DrawBlurredQuad uses it.
		/// </summary>
		private ShaderProgram			m_BlurredTextureGlobalColorShader;
		/// <summary>
		/// Reads only attribute 0 as position and has just the matrix uniform; used by
		/// DrawSimpleQuad and DrawTriangles.
		/// </summary>
		private ShaderProgram			m_SimpleShader;

		//Cameras
		private Matrix4					m_ProjectionMatrix;
		/// <summary>
		/// Combined as projection * view * model in every draw; both Render methods reset the view
		/// to identity.
		/// </summary>
		private Matrix4					m_ViewMatrix;

		/// <summary>
		/// Null when either off-screen size in config is 0; RenderToOffScreen checks this before
		/// binding.
		/// </summary>
		private FrameBuffer				m_OffScreenBuffer;
		/// <summary>
		/// Lets callers draw the off-screen result as an ordinary texture through OffScreenTexture;
		/// null whenever the off-screen buffer is null.
		/// </summary>
		private DataTexturePSS			m_OffScreenTexture;

		private DepthBuffer				m_DepthBuffer;

		/// <summary>
		/// Real frame buffer size, which can differ from the config screen size used for the
		/// projection.
		/// </summary>
		private int						m_WindowWidth;
		private int						m_WindowHeight;

		public PSSGfxContext ()
		{
			m_GfxContext = new GraphicsContext();
			
			// Read once from the default frame buffer; a config screen size of 0 falls back to it,
			// so by default the projection matches the window pixel for pixel.
			m_WindowWidth = m_GfxContext.GetFrameBuffer().Width;
			m_WindowHeight = m_GfxContext.GetFrameBuffer().Height;
			if(MelbeTor.Config.screenHeight == 0)
			{
				MelbeTor.Config.screenHeight = m_WindowHeight;
			}
			if(MelbeTor.Config.screenWidth == 0)
			{
				MelbeTor.Config.screenWidth = m_WindowWidth;	
			}
			
			
			//LoadGenericShaders
			m_TextureVertColorShader = CreateTextureShader();
			m_TextureGlobalColorShader = CreateTextureGlobalColorShader();
			m_TextureGlobalColorShaderEx = CreateTextureGlobalColorShaderEx();	
			m_BlurredTextureGlobalColorShader =  CreateBlurredTextureGlobalColorShader(); 
			m_SimpleShader = CreateSimpleShader();   
	
			// The viewport always spans the whole window, whatever config screen size the
			// projection uses.
			m_GfxContext.SetViewport(0,0, m_WindowWidth, m_WindowHeight);
			m_GfxContext.SetClearColor(0.0f, 0.0f, 0.0f, 1.0f);

			// A size of 0 in either dimension disables the off-screen buffer and -1 means the
			// window's size for that dimension; e.g. width -1 and height 256 on a 960-wide window
			// gives a 960x256 target.
			if(MelbeTor.Config.offScreenBufferWidth != 0 && MelbeTor.Config.offScreenBufferHeight != 0)
			{
				int texWidth;
				if(MelbeTor.Config.offScreenBufferWidth == -1)
				{
					texWidth = m_WindowWidth;	
				}
				else
				{
					texWidth = MelbeTor.Config.offScreenBufferWidth;
				}
				
				int texHeight;
				if(MelbeTor.Config.offScreenBufferHeight == -1)
				{
					texHeight = m_WindowHeight;	
				}
				else
				{
					texHeight = MelbeTor.Config.offScreenBufferHeight;
				}
				
				m_OffScreenBuffer = new FrameBuffer();
	
				//Create a color buffer - you can use it as texture later
				Texture2D buff = new Texture2D(
					texWidth,
					texHeight,
					false,
					PixelFormat.Rgba,
					PixelBufferOption.Renderable
				);
				
				// This path gives the empty DataTexturePSS only the texture reference, not a size
				// or regions.
				m_OffScreenTexture = new DataTexturePSS();
				m_OffScreenTexture.SetTex2D(buff);
				//Set color buffer as color target to off-screen buffer object
				m_OffScreenBuffer.SetColorTarget(buff, 0);
			}
			else
			{
				m_OffScreenBuffer = null;
				m_OffScreenTexture = null;
			}
			
			// Same rule as the off-screen buffer: 0 in either dimension skips the depth buffer, -1
			// takes the window's size.
			if(MelbeTor.Config.depthBufferWidth != 0 && MelbeTor.Config.depthBufferHeight != 0)
			{
				int depX;
				if(MelbeTor.Config.depthBufferWidth == -1)
				{
					depX = m_WindowWidth;	
				}
				else
				{
					depX = MelbeTor.Config.depthBufferWidth;
				}
				
				int depY;
				if(MelbeTor.Config.depthBufferHeight == -1)
				{
					depY = m_WindowHeight;	
				}
				else
				{
					depY = MelbeTor.Config.depthBufferHeight;
				}
				m_DepthBuffer = new DepthBuffer(
					depX,
					depY,
					PixelFormat.Depth16
				);
				
				// Back faces with counter-clockwise front winding are configured for culling, but
				// culling itself stays off until EnableDepthTest(true).
				m_GfxContext.SetCullFace( CullFaceMode.Back, Sce.PlayStation.Core.Graphics.CullFaceDirection.Ccw );
				m_GfxContext.Enable(EnableMode.CullFace, false);

			}
			else
			{
				m_DepthBuffer = null;
			}
		}
		public int WindowWidth
		{
			get
			{
				return m_WindowWidth;
			}
		}
		public int WindowHeight
		{
			get
			{
				return m_WindowHeight;
			}
		}
		public GraphicsContext GfxContext
		{
			get
			{ 
				return m_GfxContext; 
			}
		}
		/// <summary>
		/// Null when config disabled the off-screen buffer, so callers must check before drawing
		/// with it.
		/// </summary>
		public DataTexture OffScreenTexture
		{
			get
			{ 
				return m_OffScreenTexture; 
			}
		}
		
		/// <summary>
		/// Depth test and face culling are switched together; this class offers no way to turn on
		/// one without the other.
		/// </summary>
		public void EnableDepthTest(bool enable)
		{
			if(enable)
			{
				m_GfxContext.Enable(EnableMode.DepthTest);
				m_GfxContext.Enable(EnableMode.CullFace);
			}
			else
			{
				m_GfxContext.Disable(EnableMode.DepthTest);
				m_GfxContext.Disable(EnableMode.CullFace);
			}
		}
		/// <summary>
		/// These values last only until the next RenderToScreen or RenderToOffScreen call replaces
		/// them.
		/// </summary>
		public void SetProjectionViewMatrices(Matrix4 ProjectionMatrix, Matrix4 ViewMatrix)
		{
			m_ProjectionMatrix = ProjectionMatrix;
			m_ViewMatrix = ViewMatrix;
		}
		/// <summary>
		/// Clear runs before RenderToScreen, so it acts on whichever frame buffer is bound at that
		/// moment; the screen and its projection are bound afterwards.
		/// </summary>
		public void StartBGDraw()
		{
			if(MelbeTor.Config.canClearBackBuffer)
			{
				m_GfxContext.Clear();
			}
			RenderToScreen();
		}
		/// <summary>
		/// Empty; calling it or StartUIDraw changes no state.
		/// </summary>
		public  void StartGameObjectDraw()
		{
		}
		public  void StartUIDraw()
		{
		}
		/// <summary>
		/// Presents the frame, so every draw for the frame has to be issued before this call.
		/// </summary>
		public void FinishDraw()
		{
			m_GfxContext.SwapBuffers();
		}
		/// <summary>
		/// Draws an untextured quad as a triangle strip with the position-only shader; blending is
		/// enabled here and stays on after the call.
		/// </summary>
		public void DrawSimpleQuad(PSSGfxSimpleQuad quad)
		{
			//Create the projectionView matrix
			Matrix4 projectionView = m_ProjectionMatrix * m_ViewMatrix * quad.Matrix;

			
			//Assign it into the shader
			m_SimpleShader.SetUniformValue(0, ref projectionView);

			//Set materials - shaders and texture
			m_GfxContext.SetShaderProgram(m_SimpleShader);

			//Set the vertex data
			m_GfxContext.SetVertexBuffer(0, quad.Vertices);

			//Draw
			m_GfxContext.Enable (EnableMode.Blend);
			m_GfxContext.SetBlendFunc(BlendFuncMode.Add, BlendFuncFactor.SrcAlpha, BlendFuncFactor.OneMinusSrcAlpha);
			m_GfxContext.DrawArrays(DrawMode.TriangleStrip, 0, quad.Vertices.VertexCount);
			
		}
		/// <summary>
		/// Picks the alpha-test shader when the quad asks for it, otherwise the plain global-colour
		/// shader; uniform 0 takes the combined matrix and uniform 1 the quad's colour.
		/// </summary>
		public void DrawQuad(PSSGfxQuad quad)
		{
			//Create the projectionView matrix
			Matrix4 projectionView = m_ProjectionMatrix * m_ViewMatrix * quad.Matrix;
			
			ShaderProgram used;
			if(quad.AlphaTestEnabled)
			{
				used = m_TextureGlobalColorShaderEx;		
				// Converting a true bool gives 1, so this branch always writes AlphaTestEnable as
				// 1.
				int alphaTest = Convert.ToInt32(quad.AlphaTestEnabled);
				used.SetUniformValue(2, alphaTest);
			}
			else
			{
				used = m_TextureGlobalColorShader;
			}
			//Assign it into the shader
			used.SetUniformValue(0, ref projectionView);
			
			// The OEColor4 components are copied into a Vector4 because the colour uniform is set
			// as a vector.
			Vector4 color = new Vector4(quad.Color.r, quad.Color.g,quad.Color.b, quad.Color.a);
			used.SetUniformValue(1, ref color);
						
			//Set materials - shaders and texture
			m_GfxContext.SetShaderProgram(used);

			//Set the vertex data
			m_GfxContext.SetVertexBuffer(0, quad.Vertices);
			m_GfxContext.SetTexture(0, quad.Texture);

			//Draw
			m_GfxContext.Enable (EnableMode.Blend);
			m_GfxContext.SetBlendFunc(BlendFuncMode.Add, BlendFuncFactor.SrcAlpha, BlendFuncFactor.OneMinusSrcAlpha);
			m_GfxContext.DrawArrays(DrawMode.TriangleStrip, 0, quad.Vertices.VertexCount);
			
		}
		
		/// <summary>
		/// Works like DrawQuad without alpha test but with the blurred shader; the quad's
		/// alpha-test flag is not consulted here.
		/// </summary>
		public void DrawBlurredQuad(PSSGfxQuad quad)
		{
			//Create the projectionView matrix
			Matrix4 projectionView = m_ProjectionMatrix * m_ViewMatrix * quad.Matrix;

			//Assign it into the shader
			m_BlurredTextureGlobalColorShader.SetUniformValue(0, ref projectionView);
			
			Vector4 color = new Vector4(quad.Color.r, quad.Color.g,quad.Color.b, quad.Color.a);
			m_BlurredTextureGlobalColorShader.SetUniformValue(1, ref color);
						
			//Set materials - shaders and texture
			m_GfxContext.SetShaderProgram(m_BlurredTextureGlobalColorShader);

			//Set the vertex data
			m_GfxContext.SetVertexBuffer(0, quad.Vertices);
			m_GfxContext.SetTexture(0, quad.Texture);

			//Draw
			m_GfxContext.Enable (EnableMode.Blend);
			m_GfxContext.SetBlendFunc(BlendFuncMode.Add, BlendFuncFactor.SrcAlpha, BlendFuncFactor.OneMinusSrcAlpha);
			m_GfxContext.DrawArrays(DrawMode.TriangleStrip, 0, quad.Vertices.VertexCount);

		}
		/// <summary>
		/// Untextured triangle list; when the buffer holds indices, IndexCount is passed as the
		/// count, otherwise VertexCount, e.g. a buffer with 4 vertices and 6 indices draws with
		/// count 6.
		/// </summary>
		public void DrawTriangles(Matrix4 matrix, VertexBuffer vertices)
		{
			//Create the projectionView matrix
			Matrix4 projectionView = m_ProjectionMatrix * m_ViewMatrix * matrix;
			
			//Assign it into the shader
			m_SimpleShader.SetUniformValue(0, ref projectionView);

			//Set materials - shaders and texture
			m_GfxContext.SetShaderProgram(m_SimpleShader);

			//Set the vertex data
			m_GfxContext.SetVertexBuffer(0, vertices);

			//Draw
			m_GfxContext.Enable (EnableMode.Blend);
			m_GfxContext.SetBlendFunc(BlendFuncMode.Add, BlendFuncFactor.SrcAlpha, BlendFuncFactor.OneMinusSrcAlpha);
			if(vertices.IndexCount > 0)
			{
				m_GfxContext.DrawArrays(DrawMode.Triangles, 0, vertices.IndexCount);
			}
			else
			{
				m_GfxContext.DrawArrays(DrawMode.Triangles, 0, vertices.VertexCount);
			}
			
		}
		/// <summary>
		/// Textured triangles coloured per vertex. Count rule: a positive vertexCount wins, else
		/// IndexCount if nonzero, else VertexCount; e.g. vertexCount 0, no indices and 9 vertices
		/// draws 9 vertices, three triangles.
		/// </summary>
		public void DrawTexTriangles(Matrix4 matrix, VertexBuffer vertices, Texture2D texture, int vertexCount = 0, bool additiveBlend = false)
		{
			//Create the projectionView matrix
			Matrix4 projectionView = m_ProjectionMatrix * m_ViewMatrix * matrix;
			
			//Assign it into the shader
			m_TextureVertColorShader.SetUniformValue(0, ref projectionView);

			//Set materials - shaders and texture
			m_GfxContext.SetShaderProgram(m_TextureVertColorShader);

			//Set the vertex data
			m_GfxContext.SetVertexBuffer(0, vertices);
			m_GfxContext.SetTexture(0, texture);

			//Draw
			m_GfxContext.Enable (EnableMode.Blend);
			// Additive mode uses destination factor One so colours pile up; otherwise standard
			// alpha blending with OneMinusSrcAlpha.
			if(additiveBlend)
			{
				m_GfxContext.SetBlendFunc(BlendFuncMode.Add, BlendFuncFactor.SrcAlpha, BlendFuncFactor.One);
			}
			else
			{
				m_GfxContext.SetBlendFunc(BlendFuncMode.Add, BlendFuncFactor.SrcAlpha, BlendFuncFactor.OneMinusSrcAlpha);
			}
			if(vertexCount > 0)
			{
				m_GfxContext.DrawArrays(DrawMode.Triangles, 0, vertexCount);
			}
			else
			{
				if(vertices.IndexCount > 0)
				{
					m_GfxContext.DrawArrays(DrawMode.Triangles, 0, vertices.IndexCount);
				}
				else
				{
					m_GfxContext.DrawArrays(DrawMode.Triangles, 0, vertices.VertexCount);
				}
			}
			
		}

		/// <summary>
		/// Global-colour variant: picks its shader from alphaTest as DrawQuad does, uses the same
		/// count rule as the other overload, and can draw the same count as a triangle fan.
		/// </summary>
		public void DrawTexTriangles(Matrix4 matrix, VertexBuffer vertices, Texture2D texture, OEColor4 Col, int vertexCount = 0, bool alphaTest = false, bool additiveBlend = false, bool triangleFan = false)
		{
			//Create the projectionView matrix
			Matrix4 projectionView = m_ProjectionMatrix * m_ViewMatrix * matrix;

			ShaderProgram used;
			if(alphaTest)
			{
				used = m_TextureGlobalColorShaderEx;		
				int alphaTestInt = Convert.ToInt32(alphaTest);
				used.SetUniformValue(2, alphaTestInt);
			}
			else
			{
				used = m_TextureGlobalColorShader;
			}

			//Assign it into the shader
			used.SetUniformValue(0, ref projectionView);
			
			Vector4 color = new Vector4(Col.r, Col.g,Col.b, Col.a);
			used.SetUniformValue(1, ref color);
						
			//Set materials - shaders and texture
			m_GfxContext.SetShaderProgram(used);

			//Set the vertex data
			m_GfxContext.SetVertexBuffer(0, vertices);
			m_GfxContext.SetTexture(0, texture);

			//Draw
			m_GfxContext.Enable (EnableMode.Blend);
			if(additiveBlend)
			{
				m_GfxContext.SetBlendFunc(BlendFuncMode.Add, BlendFuncFactor.SrcAlpha, BlendFuncFactor.One);
			}
			else
			{
				m_GfxContext.SetBlendFunc(BlendFuncMode.Add, BlendFuncFactor.SrcAlpha, BlendFuncFactor.OneMinusSrcAlpha);
			}
			// A fan reuses the first vertex for every triangle, so n vertices give n-2 triangles
			// instead of n/3.
			var drawMode = triangleFan ? DrawMode.TriangleFan : DrawMode.Triangles;
			
			if(vertexCount > 0)
			{
				m_GfxContext.DrawArrays(drawMode, 0, vertexCount);
			}
			else
			{
				if(vertices.IndexCount > 0)
				{
					m_GfxContext.DrawArrays(drawMode, 0, vertices.IndexCount);
				}
				else
				{
					m_GfxContext.DrawArrays(drawMode, 0, vertices.VertexCount);
				}
			}
		}
		
		/// <summary>
		/// Loads a compiled shader embedded in the executing assembly and binds names to the
		/// indices the draw methods write: attribute 0 position, 1 texture coordinate, 2 vertex
		/// colour; uniform 0 the combined matrix.
		/// </summary>
		static ShaderProgram CreateTextureShader()
		{
			System.IO.Stream stream = null;
			string resourceName = "GarnoLio.TextureVertColor.cgx";

			System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();

			// A missing resource fails here with FileNotFoundException instead of surfacing later
			// as a null stream.
			if (assembly.GetManifestResourceInfo(resourceName) == null)
			{
				throw new System.IO.FileNotFoundException("File not found.", resourceName);
			}

			stream = assembly.GetManifestResourceStream(resourceName);
			
			//Read shader data
			byte[] data = new byte[stream.Length];
			stream.Read(data, 0, data.Length);
			
			ShaderProgram program = new ShaderProgram(data);

			//Set up vertex attributes
			program.SetAttributeBinding(0, "a_Position");
			program.SetAttributeBinding(1, "a_TexCoord");
			program.SetAttributeBinding(2, "a_VertexColor");
			
			//Set up other parameters
			program.SetUniformBinding(0, "WorldViewProj");
			
			return program;
		}
		
		/// <summary>
		/// Same loading steps as CreateTextureShader but without a vertex colour attribute; uniform
		/// 1 takes the global colour written by DrawQuad and the coloured DrawTexTriangles.
		/// </summary>
		static ShaderProgram CreateTextureGlobalColorShader()
		{
			System.IO.Stream stream = null;
			string resourceName = "GarnoLio.TextureGlobalColor.cgx";

			System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();

			if (assembly.GetManifestResourceInfo(resourceName) == null)
			{
	   			throw new System.IO.FileNotFoundException("File not found.", resourceName);
			}

			stream = assembly.GetManifestResourceStream(resourceName);
			
			//Read shader data
			byte[] data = new byte[stream.Length];
			stream.Read(data, 0, data.Length);
			
			ShaderProgram program = new ShaderProgram(data);

			//Set up vertex attributes
			program.SetAttributeBinding(0, "a_Position");
			program.SetAttributeBinding(1, "a_TexCoord");
			
			//Set up other parameters
			program.SetUniformBinding(0, "WorldViewProj");
			program.SetUniformBinding(1, "GlobalColor");
			
			return program;
		}

		/// <summary>
		/// Adds uniform 2, the alpha-test switch, which only the alpha-test branches of DrawQuad
		/// and DrawTexTriangles write.
		/// </summary>
		static ShaderProgram CreateTextureGlobalColorShaderEx()
		{
			System.IO.Stream stream = null;
			string resourceName = "GarnoLio.TextureGlobalColorEx.cgx";

			System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();

			if (assembly.GetManifestResourceInfo(resourceName) == null)
			{
				throw new System.IO.FileNotFoundException("File not found.", resourceName);
			}

			stream = assembly.GetManifestResourceStream(resourceName);
			
			//Read shader data
			byte[] data = new byte[stream.Length];
			stream.Read(data, 0, data.Length);
			
			ShaderProgram program = new ShaderProgram(data);

			//Set up vertex attributes
			program.SetAttributeBinding(0, "a_Position");
			program.SetAttributeBinding(1, "a_TexCoord");
			
			//Set up other parameters
			program.SetUniformBinding(0, "WorldViewProj");
			program.SetUniformBinding(1, "GlobalColor");
			program.SetUniformBinding(2, "AlphaTestEnable");
			
			return program;
		}
		/// <summary>
		/// Bindings match CreateTextureGlobalColorShader; only the embedded program differs.
		/// </summary>
		static ShaderProgram CreateBlurredTextureGlobalColorShader()
		{
			System.IO.Stream stream = null;
			string resourceName = "GarnoLio.BlurredTextureGlobalColor.cgx";

			System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();

			if (assembly.GetManifestResourceInfo(resourceName) == null)
			{
	   			throw new System.IO.FileNotFoundException("File not found.", resourceName);
			}

			stream = assembly.GetManifestResourceStream(resourceName);
			
			//Read shader data
			byte[] data = new byte[stream.Length];
			stream.Read(data, 0, data.Length);
			
			ShaderProgram program = new ShaderProgram(data);

			//Set up vertex attributes
			program.SetAttributeBinding(0, "a_Position");
			program.SetAttributeBinding(1, "a_TexCoord");
			
			//Set up other parameters
			program.SetUniformBinding(0, "WorldViewProj");
			program.SetUniformBinding(1, "GlobalColor");
			
			return program;
		}
		/// <summary>
		/// Position-only bindings, attribute 0 and the matrix uniform, matching the untextured draw
		/// methods.
		/// </summary>
		static ShaderProgram CreateSimpleShader()
		{
			System.IO.Stream stream = null;
			string resourceName = "GarnoLio.Simple.cgx";

			System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();

			if (assembly.GetManifestResourceInfo(resourceName) == null)
			{
				throw new System.IO.FileNotFoundException("File not found.", resourceName);
			}

			stream = assembly.GetManifestResourceStream(resourceName);
			
			//Read shader data
			byte[] data = new byte[stream.Length];
			stream.Read(data, 0, data.Length);
			
			ShaderProgram program = new ShaderProgram(data);

			//Set up vertex attributes
			program.SetAttributeBinding(0, "a_Position");
			
			//Set up other parameters
			program.SetUniformBinding(0, "WorldViewProj");
			
			return program;
		}
		/// <summary>
		/// Binds the screen and rebuilds an orthographic projection over the config screen size,
		/// origin bottom-left with y up and depth 0 to 32768, and resets the view to identity,
		/// discarding any SetProjectionViewMatrices values; e.g. a config width of 480 on a
		/// 960-wide window stretches each unit over two pixels, since the viewport spans the
		/// window.
		/// </summary>
		public void RenderToScreen()
		{
			//set frame buffer you are going to draw to
			m_GfxContext.SetFrameBuffer(m_GfxContext.Screen);

			//Create projection and View matrices for that frame buffer
			m_ProjectionMatrix = Matrix4.Ortho(0f, MelbeTor.Config.screenWidth, 0f, MelbeTor.Config.screenHeight, 0f, 32768f);
			m_ViewMatrix = Matrix4.Identity;
	
		}
		/// <summary>
		/// Does nothing when config disabled the off-screen buffer, leaving the current target and
		/// matrices as they were; otherwise it uses the screen projection, so off-screen drawing
		/// keeps screen coordinates even if the texture size differs.
		/// </summary>
		public void RenderToOffScreen()
		{
			if(m_OffScreenBuffer == null)
			{
				return;	
			}
			//set frame buffer you are going to draw to
			m_GfxContext.SetFrameBuffer(m_OffScreenBuffer);

			//Create projection and View matrices for that frame buffer
			m_ProjectionMatrix = Matrix4.Ortho(0f, MelbeTor.Config.screenWidth, 0f, MelbeTor.Config.screenHeight, 0f, 32768f);
			m_ViewMatrix = Matrix4.Identity;
			
		}

	}
}
