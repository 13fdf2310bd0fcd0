 
/*
 * Holds a pass-through helper that returns the given annotation parameters unchanged.
 */
namespace LabelImge.Json
{
    public static class Tool
    {
        public static JsonPara Add(JsonPara jsonPara)
        {
            return jsonPara;
        }
 

    }
}
