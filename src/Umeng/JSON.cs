namespace Umeng
{
    /* 最基本的 JSON 辅助类
	 * 主要用途：
	 * - 统一不同平台 JSON 访问方式
	 * - 为 Parse 创造可替换的单点（比如改成使用 JSONObject）
	 */

    public static class JSON
	{
		/// <summary>
		/// Single entry point for parsing, so the parser can be swapped in one place.
		/// </summary>
		public static JSONNode Parse(string aJSON)
		{
			return JSONNode.Parse(aJSON);
		}
	}
}
