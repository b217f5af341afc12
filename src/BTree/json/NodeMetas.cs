/*
 * Editor meta data: one comment, plus arrays of ids, comments, and x and y coordinates.
 */
namespace BTree.json
{
    public class NodeMetas
    {
        public string Comment;
        public int[] Ids;
        public string[] Comments;
        public float[] Xs;
        public float[] Ys;
    }
}
