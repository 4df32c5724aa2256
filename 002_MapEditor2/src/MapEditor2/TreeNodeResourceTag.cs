namespace MapEditor2
{
	/// <summary>
	/// Тэг, присоединяемый к каждой древовидной ветви.
	/// Он представляет собой объект MapEditor2.DocResourceNode
	/// Т.е. все, что в редакторе считается ресурсом.
	/// </summary>
	unsafe internal class TreeNodeResourceTag
	{
		/// <summary>
		/// This class never frees the node.
		/// </summary>
		public DocResourceNode *node;

		public TreeNodeResourceTag(DocResourceNode *theNode)
		{
			node = theNode;
		}
        /// <summary>
        /// Leaves node null; check it before dereferencing.
        /// </summary>
        public TreeNodeResourceTag()
		{
			node = null;
		}
	}
}
