namespace blackcomb.common.services.asyncpvp
{
    /// <summary>
    /// The result every async PVP response carries when it succeeded (each response's Result.Success).
    /// </summary>
    public static class ResponseResult
    {
        public const string Ok = "Success";
    }
}
