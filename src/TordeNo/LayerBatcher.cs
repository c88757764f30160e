using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Snippets;

namespace TordeNo
{
	/// <summary>
	/// The tiles of one bitmap inside one block of a layer, as textured triangles. x, y, w and h
	/// are the block in 8-pixel tiles.
	/// </summary>
	class LayerBatch
	{
		public Texture2D tex;
		public int x, y, w, h;
		public VertexBuffer vertexBuffer;
	}

	/// <summary>
	/// A layer split into blocks of tiles, with one vertex buffer per block and tile bitmap;
	/// layersPerBmp holds one list per bitmap. Blocks whose tiles changed since they were built
	/// are rebuilt by refresh, so the screen follows the map.
	/// </summary>
	class LayerBatcher
	{
		const int BLOCK = 16;
		public List<List<LayerBatch>> layersPerBmp = new List<List<LayerBatch>>();
		TileLayer layer;
		TileData[] builtData;
		List<LayerBatch>[] blockBatches;
		int blocksX, blocksY;

		LayerBatcher(TileLayer tileLayer)
		{
			layer = tileLayer;
			for (int i = 0; i < g.map.bmpList.Count; i++)
				layersPerBmp.Add(new List<LayerBatch>());
			blocksX = (layer.sizeX + BLOCK - 1) / BLOCK;
			blocksY = (layer.sizeY + BLOCK - 1) / BLOCK;
			blockBatches = new List<LayerBatch>[blocksX * blocksY];
			builtData = (TileData[])layer.data.Clone();
			for (int b = 0; b < blockBatches.Length; b++)
				buildBlock(b);
		}

		/// <summary>
		/// One batcher per layer that scrolls with the camera; the others are drawn by nobody and
		/// stay null.
		/// </summary>
		public static List<LayerBatcher> createForMap(TileMap map)
		{
			List<LayerBatcher> list = new List<LayerBatcher>();
			foreach (TileLayer tl in map.layerList)
				list.Add(tl.speedX == 65536 && tl.speedY == 65536 ? new LayerBatcher(tl) : null);
			return list;
		}

		public void refresh()
		{
			for (int b = 0; b < blockBatches.Length; b++)
			{
				if (blockChanged(b))
					buildBlock(b);
			}
		}

		bool blockChanged(int b)
		{
			int bx = b % blocksX * BLOCK, by = b / blocksX * BLOCK;
			for (int y = by; y < by + BLOCK && y < layer.sizeY; y++)
			{
				for (int x = bx; x < bx + BLOCK && x < layer.sizeX; x++)
				{
					TileData current = layer.data[x + y * layer.sizeX], built = builtData[x + y * layer.sizeX];
					if (current.bmpID != built.bmpID || current.index != built.index)
						return true;
				}
			}
			return false;
		}

		void buildBlock(int b)
		{
			if (blockBatches[b] != null)
			{
				foreach (LayerBatch old in blockBatches[b])
				{
					foreach (List<LayerBatch> perBmp in layersPerBmp)
						perBmp.Remove(old);
					old.vertexBuffer.Dispose();
				}
			}
			blockBatches[b] = new List<LayerBatch>();
			int bx = b % blocksX * BLOCK, by = b / blocksX * BLOCK;
			int bw = System.Math.Min(BLOCK, layer.sizeX - bx), bh = System.Math.Min(BLOCK, layer.sizeY - by);
			List<VertexPositionTexture>[] vertices = new List<VertexPositionTexture>[g.map.bmpList.Count];
			for (int y = by; y < by + bh; y++)
			{
				for (int x = bx; x < bx + bw; x++)
				{
					TileData td = layer.data[x + y * layer.sizeX];
					builtData[x + y * layer.sizeX] = td;
					if (td.bmpID == 255 || td.bmpID >= vertices.Length || g.map.bmpList[td.bmpID].tex == null)
						continue;
					if (vertices[td.bmpID] == null)
						vertices[td.bmpID] = new List<VertexPositionTexture>();
					addTile(vertices[td.bmpID], g.map.bmpList[td.bmpID].tex, x, y, td.index);
				}
			}
			for (int n = 0; n < vertices.Length; n++)
			{
				if (vertices[n] == null)
					continue;
				LayerBatch lb = new LayerBatch() { tex = g.map.bmpList[n].tex, x = bx, y = by, w = bw, h = bh };
				lb.vertexBuffer = new VertexBuffer(g.GraphicsDevice, typeof(VertexPositionTexture), vertices[n].Count, BufferUsage.None);
				lb.vertexBuffer.SetData(vertices[n].ToArray());
				layersPerBmp[n].Add(lb);
				blockBatches[b].Add(lb);
			}
		}

		/// <summary>
		/// Two triangles at (x*8, -y*8), since the layer's projection has y pointing up. The tile's
		/// column and row index the padded texture's 10-pixel cells, which start one pixel in.
		/// </summary>
		static void addTile(List<VertexPositionTexture> v, Texture2D tex, int x, int y, int index)
		{
			float u0 = ((index & 255) * 10 + 1) / (float)tex.Width, v0 = ((index >> 8) * 10 + 1) / (float)tex.Height;
			float u1 = u0 + 8f / tex.Width, v1 = v0 + 8f / tex.Height;
			Vector3 p0 = new Vector3(x * 8, -y * 8, 0), p1 = new Vector3(x * 8 + 8, -y * 8, 0);
			Vector3 p2 = new Vector3(x * 8, -y * 8 - 8, 0), p3 = new Vector3(x * 8 + 8, -y * 8 - 8, 0);
			v.Add(new VertexPositionTexture(p0, new Vector2(u0, v0)));
			v.Add(new VertexPositionTexture(p1, new Vector2(u1, v0)));
			v.Add(new VertexPositionTexture(p2, new Vector2(u0, v1)));
			v.Add(new VertexPositionTexture(p1, new Vector2(u1, v0)));
			v.Add(new VertexPositionTexture(p3, new Vector2(u1, v1)));
			v.Add(new VertexPositionTexture(p2, new Vector2(u0, v1)));
		}
	}
}
