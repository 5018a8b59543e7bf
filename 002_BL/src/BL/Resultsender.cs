namespace BL
{
    /// <summary>
    /// The handler of TransformationProcessor.OnResultready; LogWriter.WriteMessage fits it.
    /// </summary>
    public delegate void Resultsender(int transformationId, string info, string data, BL.Enums.SeverityFlag severity);
}
