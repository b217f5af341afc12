namespace online.client.bootstrap
{
	/// <summary>
	/// One file of a multipart form post.
	/// </summary>
	public class MultipartFileUpload
	{
		public string fieldName;
		public string fileName;
		public string contentType;
		public byte[] data;
	}
}
