namespace CommonData
{
    /// <summary>
    /// Helpers shared by the DAOs.
    /// </summary>
    public static class Function
    {
        /// <summary>
        /// Doubles the single quotes of a text so that it can stand inside a T-SQL string literal.
        /// </summary>
        /// <param name="text">the text; null is taken as empty</param>
        /// <returns>the text with each ' doubled</returns>
        public static string Quote(string text)
        {
            return (text ?? "").Replace("'", "''");
        }
    }
}
