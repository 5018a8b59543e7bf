namespace BL
{
	using Cylerio.CommonLibrary.Logging;
	using System.Net.Http;
	using System.Security.Cryptography;

#pragma warning disable CS0618 // Typ eller medlem är inaktuell
	[System.Runtime.InteropServices.ComVisibleAttribute(false)]
#pragma warning restore CS0618 // Typ eller medlem är inaktuell
	public static class Source
	{
		/// <summary>
		/// childLevel and changeLog are passed straight to the data layer.
		/// </summary>
		public static DTO.Source GetById(int id, int childLevel, DTO.ChangeDetector changeLog)
		{
			return DAL.Source.GetById(id, childLevel, changeLog);
		}

		internal static DTO.Source Clone(DTO.Source dtoSource, int id, int transformationId, DTO.ChangeDetector changeDetector)
		{
			return dtoSource.Clone(id, transformationId, changeDetector);
		}

		/// <summary>
		/// Empties the LastUsedId for a certain account so that the next execution will fetch old tweets. This is to make sure that duplicates are removed in the Database/MergeLayer.
		/// </summary>
		internal static void ResetTwitterAccount(DTO.TwitterAccount twitterAccount)
		{
			DAL.Source.ResetTwitterAccount(twitterAccount);
		}

		/// <summary>
		/// Some source instances can be "previewed" by downloading either to a lower resolution or to a specific image/page/excelsheet instance
		/// </summary>
		public static bool SourceIsPreviewable(DTO.Transformation transformation, DTO.Source source)
		{
			if (transformation == null || source == null)
				return false;

			if (transformation.TransformationDef.MediaType == DTO.Enums.MediaType.Image)
				return true;

			if (transformation.TransformationDef.MediaType == DTO.Enums.MediaType.WebPage)
				return true;

			if (transformation.TransformationDef.MediaType == DTO.Enums.MediaType.Excel)
				return true;

			return false;
		}
	}
}
