using System;
using System.Drawing;
using System.Windows.Forms;

namespace MapEditor2
{
	/// <summary>
	/// Owns the resource collections (terrain, buildings, units ...) and their images, and shows
	/// them as the resource tree of the main window.
	/// </summary>
	unsafe class DocResourceRepository
	{
		static readonly DocResourceRepository instance = new DocResourceRepository();

		public static DocResourceRepository Get
		{
			get { return instance; }
		}

		readonly ImageList smallImages = new ImageList();
		readonly ImageList bigImages = new ImageList();

		// image of each terrain colour, and the tree last built (LoadTree refreshes it)
		readonly System.Collections.Generic.Dictionary<int, int> colourImages = new System.Collections.Generic.Dictionary<int, int>();
		TreeNodeCollection tree;

		/// <summary>Image 0: the blank placeholder of resources without art (also folders).</summary>
		public readonly int FolderImage = 0;

		DocResourceRepository()
		{
			smallImages.ColorDepth = ColorDepth.Depth24Bit;
			smallImages.ImageSize = new Size(16, 16);
			bigImages.ColorDepth = ColorDepth.Depth24Bit;
			bigImages.ImageSize = new Size(48, 48);
			smallImages.Images.Add(new Bitmap(16, 16));
			bigImages.Images.Add(new Bitmap(48, 48));
		}

		/// <summary>Index of a plain image of the colour (terrain types have no other art).</summary>
		public int ColourImage(int argb)
		{
			int index;
			if (!colourImages.TryGetValue(argb, out index))
			{
				index = smallImages.Images.Count;
				smallImages.Images.Add(Swatch(16, argb));
				bigImages.Images.Add(Swatch(48, argb));
				colourImages[argb] = index;
			}
			return index;
		}

		static Bitmap Swatch(int size, int argb)
		{
			Bitmap b = new Bitmap(size, size);
			using (Graphics g = Graphics.FromImage(b))
				g.Clear(Color.FromArgb(255, Color.FromArgb(argb)));
			return b;
		}

		/// <summary>Shows the collections again in the tree built last (after they were reloaded).</summary>
		public void LoadTree()
		{
			if (tree != null)
				BuildTree(tree);
		}

		public ImageList GetSmallImages()
		{
			return smallImages;
		}

		public ImageList GetBigImages()
		{
			return bigImages;
		}

		// the collections in tree order
		DocResourceCollection*[] Collections
		{
			get
			{
				MapEditor e = MapEditor.Get;
				return new DocResourceCollection*[] {
					(DocResourceCollection*)e.GetTerrainResources(), (DocResourceCollection*)e.GetExtraTerrainResources(),
					(DocResourceCollection*)e.GetBuildingsResources(), (DocResourceCollection*)e.GetLocationsResources(),
					(DocResourceCollection*)e.GetUnitsResources(), (DocResourceCollection*)e.GetDeployResources(),
					(DocResourceCollection*)e.GetUAZonesResources(), (DocResourceCollection*)e.GetSoundsResources() };
			}
		}

		/// <summary>
		/// Shows every collection as a top node with its folders and resources below; each tree
		/// node carries a TreeNodeResourceTag of its native node.
		/// </summary>
		public void BuildTree(TreeNodeCollection nodes)
		{
			tree = nodes;
			nodes.Clear();
			foreach (DocResourceCollection* c in Collections)
				if (c != null)
				{
					TreeNode top = NewNode(&c->drNode);
					nodes.Add(top);
					AddFolder(top.Nodes, &c->root);
				}
		}

		void AddFolder(TreeNodeCollection nodes, DocResourceFolder* folder)
		{
			for (int i = 0; i < folder->folders.Count(4); i++)
			{
				DocResourceFolder* sub = (DocResourceFolder*)folder->folders.At(i);
				TreeNode n = NewNode(&sub->drNode);
				nodes.Add(n);
				AddFolder(n.Nodes, sub);
			}
			for (int i = 0; i < folder->resources.Count(4); i++)
				nodes.Add(NewNode((DocResourceNode*)folder->resources.At(i)));
		}

		TreeNode NewNode(DocResourceNode* node)
		{
			TreeNode n = new TreeNode(Module1.LocalizeUI(new string(Module1.GetCString(&node->caption))));
			n.ImageIndex = node->icon.imageIndex;
			n.SelectedImageIndex = node->icon.selectedImageIndex;
			n.Tag = new TreeNodeResourceTag(node);
			return n;
		}
	}
}
