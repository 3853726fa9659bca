// Stand-in for the PSM runtime: the graphics device. It renders nothing; sizes, counts and data read back are kept true.
using System;
using System.Buffers.Binary;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Sce.PlayStation.Core.Graphics
{
	public enum VertexFormat
	{
		Float = 1, Float2, Float3, Float4	// value = float components per vertex
	}

	public enum PixelFormat
	{
		Rgba, Depth16
	}

	public enum PixelBufferOption
	{
		Renderable
	}

	public enum EnableMode
	{
		Blend, CullFace, DepthTest
	}

	public enum CullFaceMode
	{
		Back
	}

	public enum CullFaceDirection
	{
		Ccw
	}

	public enum BlendFuncMode
	{
		Add
	}

	public enum BlendFuncFactor
	{
		One, SrcAlpha, OneMinusSrcAlpha
	}

	public enum DrawMode
	{
		Triangles, TriangleStrip, TriangleFan
	}

	[Flags]
	public enum ClearMask
	{
		Color = 1, Depth = 2
	}

	public enum TextureWrapMode
	{
		Repeat
	}

	public class GraphicsContext
	{
		private readonly FrameBuffer m_screen = new FrameBuffer(960, 544);
		private readonly Stopwatch m_clock = Stopwatch.StartNew();
		private double m_lastSwap = -1;

		public FrameBuffer Screen
		{
			get { return m_screen; }
		}

		public FrameBuffer GetFrameBuffer()
		{
			return m_screen;
		}

		/// <summary>
		/// SetFrameBuffer ignores its argument, so GetFrameBuffer keeps returning the screen; in
		/// PSM it returns the frame buffer that was last set.
		/// </summary>
		public void SetFrameBuffer(FrameBuffer buffer) { }
		public void SetViewport(int x, int y, int w, int h) { }
		public void SetClearColor(float r, float g, float b, float a) { }
		public void Clear() { }
		public void Clear(ClearMask mask) { }
		public void Enable(EnableMode mode) { }
		public void Enable(EnableMode mode, bool status) { }
		public void Disable(EnableMode mode) { }
		public void SetCullFace(CullFaceMode mode, CullFaceDirection direction) { }
		public void SetBlendFunc(BlendFuncMode mode, BlendFuncFactor src, BlendFuncFactor dst) { }
		public void SetShaderProgram(ShaderProgram program) { }
		public void SetVertexBuffer(int index, VertexBuffer buffer) { }
		public void SetTexture(int index, Texture2D texture) { }
		public void DrawArrays(DrawMode mode, int first, int count) { }

		// Vsync at 60 Hz: returns 1/60 s after the previous swap (at once when the frame ran late).
		public void SwapBuffers()
		{
			double due = m_lastSwap + 1.0 / 60.0, now = m_clock.Elapsed.TotalSeconds;
			if (m_lastSwap >= 0 && now < due)
			{
				Thread.Sleep((int)Math.Ceiling((due - now) * 1000.0));
				now = due;
			}
			m_lastSwap = now;
		}
	}

	public class ShaderProgram
	{
		public ShaderProgram(byte[] code)
		{
		}

		public void SetAttributeBinding(int index, string name) { }
		public void SetUniformBinding(int index, string name) { }
		public void SetUniformValue(int index, ref Matrix4 value) { }
		public void SetUniformValue(int index, ref Vector4 value) { }
		public void SetUniformValue(int index, int value) { }
	}

	public class VertexBuffer : IDisposable
	{
		private readonly VertexFormat[] m_formats;
		private readonly float[][] m_vertices;
		private readonly ushort[] m_indices;

		public int VertexCount { get; private set; }
		public int IndexCount { get; private set; }

		public VertexBuffer(int vertexCount, params VertexFormat[] formats) : this(vertexCount, 0, formats)
		{
		}

		public VertexBuffer(int vertexCount, int indexCount, params VertexFormat[] formats)
		{
			VertexCount = vertexCount;
			IndexCount = indexCount;
			m_formats = formats;
			m_vertices = new float[formats.Length][];
			for (int i = 0; i < formats.Length; i++)
			{
				m_vertices[i] = new float[vertexCount * (int)formats[i]];
			}
			m_indices = new ushort[indexCount];
		}

		// The whole stream.
		public void SetVertices(int stream, float[] vertices)
		{
			m_vertices[stream] = (float[])vertices.Clone();
		}

		// count vertices from vertex 'from' of the array to vertex 'to' of the stream.
		public void SetVertices(int stream, float[] vertices, int to, int from, int count)
		{
			int n = (int)m_formats[stream];
			Array.Copy(vertices, from * n, m_vertices[stream], to * n, count * n);
		}

		public void SetIndices(ushort[] indices)
		{
			Array.Copy(indices, m_indices, indices.Length);
		}

		public void Dispose() { }
	}

	public class Texture2D : IDisposable
	{
		public int Width { get; private set; }
		public int Height { get; private set; }

		// Reads the size from the PNG header (IHDR width and height, big-endian, at bytes 16 and 20).
		public Texture2D(string fileName, bool mipmap)
		{
			if (!File.Exists(fileName))
			{
				throw new FileNotFoundException("Texture file not found", fileName);
			}
			byte[] head = new byte[24];
			using (FileStream s = File.OpenRead(fileName))
			{
				s.ReadExactly(head, 0, head.Length);
			}
			Width = BinaryPrimitives.ReadInt32BigEndian(head.AsSpan(16));
			Height = BinaryPrimitives.ReadInt32BigEndian(head.AsSpan(20));
		}

		public Texture2D(int width, int height, bool mipmap, PixelFormat format, PixelBufferOption option)
		{
			Width = width;
			Height = height;
		}

		public void SetWrap(TextureWrapMode mode) { }

		public Texture2D ShallowClone()
		{
			return (Texture2D)MemberwiseClone();
		}

		public void Dispose() { }
	}

	public class FrameBuffer
	{
		public int Width { get; private set; }
		public int Height { get; private set; }

		public FrameBuffer()
		{
		}

		internal FrameBuffer(int width, int height)
		{
			Width = width;
			Height = height;
		}

		public void SetColorTarget(Texture2D texture, int level)
		{
			Width = texture.Width;
			Height = texture.Height;
		}
	}

	public class DepthBuffer
	{
		public int Width { get; private set; }
		public int Height { get; private set; }

		public DepthBuffer(int width, int height, PixelFormat format)
		{
			Width = width;
			Height = height;
		}
	}
}
