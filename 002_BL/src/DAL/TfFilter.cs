/*
 * Holds a fixed in-memory table that says which filter definitions each transformation definition
 * accepts, with two flags per pair. The table is built in code from enum names on first use, and
 * afterwards each entry's Label is copied from its FilterDef. GetByTransformationDefName filters
 * the table by transformation name, and GetByTransformationAndFilterDefName narrows that to one
 * filter name. Both hand out a new list or a single entry, but the entries themselves are the
 * shared table objects. Changing one therefore changes it for every later caller.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DTO;
using DTO.Enums;


namespace DAL
{
	[ComVisible(false)]
	public static class TfFilter
	{
		/// <summary>
		/// 59 is only the starting capacity; 42 entries are added, and a List grows past its
		/// capacity on its own.
		/// </summary>
		private static readonly List<DTO.TfFilter> TfFiltersTable = new List<DTO.TfFilter>(59);

		/// <summary>
		/// Compares names with ==, so the match is exact and case-sensitive; an unknown or null
		/// name gives an empty list. Entries keep table order, so for XmlToXml the result is Xslt,
		/// Encryption, EmbeddedSource, FindAndReplace, because FindAndReplace is added further
		/// down.
		/// </summary>
		public static List<DTO.TfFilter> GetByTransformationDefName(String transformationDefName)
		{
			return TfFilters().FindAll(delegate(DTO.TfFilter fd)
			{
				return fd.TransformationDefName == transformationDefName;
			}
			);
		}

		/// <summary>
		/// Find returns the first match, or null when the transformation does not accept that
		/// filter. Each pair appears once in the table, so there is no second match to miss.
		/// </summary>
		public static DTO.TfFilter GetByTransformationAndFilterDefName(String transformationDefName, String filterDefName)
		{
			return GetByTransformationDefName(transformationDefName).Find(delegate(DTO.TfFilter tf)
			{
				return tf.FilterDefName == filterDefName;
			}
			);
		}

		/// <summary>
		/// Builds the table lazily and returns the shared list itself, so a caller that adds to or
		/// removes from the result changes it for everyone. Count is the only "already built"
		/// marker; the build runs under a lock on the table, so it runs only once.
		/// </summary>
		private static List<DTO.TfFilter> TfFilters()
		{
			// Locking the table object itself keeps a second thread from reading a half-filled
			// table, or entries still without labels, while the first thread is building it.
			lock (TfFiltersTable)
			{
			// return static value if already initialized
			if (TfFiltersTable.Count > 0)
			{
				return TfFiltersTable;
			}

			// Names are stored as enum ToString values, so a lookup must pass the same spelling
			// the enum member has, for example ReadDatabase for FilterDefName.ReadDatabase.
			TfFiltersTable.Add(new DTO.TfFilter { TransformationDefName = TransformationDefName.DatabaseToXml.ToString(), FilterDefName = FilterDefName.ReadDatabase.ToString(), DuplicateFilterAllowed = false, Obligate = true });

			// DuplicateFilterAllowed and Obligate are set for each pair here; this class only
			// stores them and reads neither.
			TfFiltersTable.Add(new DTO.TfFilter { TransformationDefName = TransformationDefName.DummyOperations.ToString(), FilterDefName = FilterDefName.JustWait.ToString(), DuplicateFilterAllowed = true, Obligate = false });
			TfFiltersTable.Add(new DTO.TfFilter { TransformationDefName = TransformationDefName.DummyOperations.ToString(), FilterDefName = FilterDefName.ThrowException.ToString(), DuplicateFilterAllowed = false, Obligate = false });

			TfFiltersTable.Add(new DTO.TfFilter { TransformationDefName = TransformationDefName.ExcelToPicture.ToString(), FilterDefName = FilterDefName.ExcelView.ToString(), DuplicateFilterAllowed = false, Obligate = false });
			// A filter definition can be accepted by several transformations. Crop, Resize,
			// Rotate, Border and Displaymode appear for ExcelToPicture, HtmlToPicture and
			// PictureToPicture, each as its own entry with its own flags.
			TfFiltersTable.Add(new DTO.TfFilter { TransformationDefName = TransformationDefName.ExcelToPicture.ToString(), FilterDefName = FilterDefName.Crop.ToString(), DuplicateFilterAllowed = true, Obligate = false });
			TfFiltersTable.Add(new DTO.TfFilter { TransformationDefName = TransformationDefName.ExcelToPicture.ToString(), FilterDefName = FilterDefName.Resize.ToString(), DuplicateFilterAllowed = true, Obligate = false });
			TfFiltersTable.Add(new DTO.TfFilter { TransformationDefName = TransformationDefName.ExcelToPicture.ToString(), FilterDefName = FilterDefName.Rotate.ToString(), DuplicateFilterAllowed = true, Obligate = false });
			TfFiltersTable.Add(new DTO.TfFilter { TransformationDefName = TransformationDefName.ExcelToPicture.ToString(), FilterDefName = FilterDefName.Border.ToString(), DuplicateFilterAllowed = true, Obligate = false });
			TfFiltersTable.Add(new DTO.TfFilter { TransformationDefName = TransformationDefName.ExcelToPicture.ToString(), FilterDefName = FilterDefName.Displaymode.ToString(), DuplicateFilterAllowed = false, Obligate = false });

			TfFiltersTable.Add(new DTO.TfFilter { TransformationDefName = TransformationDefName.FacebookToXml.ToString(), FilterDefName = FilterDefName.FacebookGraphApi.ToString(), DuplicateFilterAllowed = false, Obligate = true });

			// HtmlToPicture has Browsersize and Wait where ExcelToPicture has ExcelView. Of its
			// seven entries, only Browsersize and Displaymode disallow duplicates.
			TfFiltersTable.Add(new DTO.TfFilter { TransformationDefName = TransformationDefName.HtmlToPicture.ToString(), FilterDefName = FilterDefName.Browsersize.ToString(), DuplicateFilterAllowed = false, Obligate = false });
			TfFiltersTable.Add(new DTO.TfFilter { TransformationDefName = TransformationDefName.HtmlToPicture.ToString(), FilterDefName = FilterDefName.Wait.ToString(), DuplicateFilterAllowed = true, Obligate = false });
			TfFiltersTable.Add(new DTO.TfFilter { TransformationDefName = TransformationDefName.HtmlToPicture.ToString(), FilterDefName = FilterDefName.Rotate.ToString(), DuplicateFilterAllowed = true, Obligate = false });
			TfFiltersTable.Add(new DTO.TfFilter { TransformationDefName = TransformationDefName.HtmlToPicture.ToString(), FilterDefName = FilterDefName.Crop.ToString(), DuplicateFilterAllowed = true, Obligate = false });
			TfFiltersTable.Add(new DTO.TfFilter { TransformationDefName = TransformationDefName.HtmlToPicture.ToString(), FilterDefName = FilterDefName.Resize.ToString(), DuplicateFilterAllowed = true, Obligate = false });
			TfFiltersTable.Add(new DTO.TfFilter { TransformationDefName = TransformationDefName.HtmlToPicture.ToString(), FilterDefName = FilterDefName.Border.ToString(), DuplicateFilterAllowed = true, Obligate = false });
			TfFiltersTable.Add(new DTO.TfFilter { TransformationDefName = TransformationDefName.HtmlToPicture.ToString(), FilterDefName = FilterDefName.Displaymode.ToString(), DuplicateFilterAllowed = false, Obligate = false });

			// MultipleXmlToSingleXml and MultipleTextToSingleText each accept one surround filter,
			// but under two different definitions: SurroundWith and TextSurroundWith.
			TfFiltersTable.Add(new DTO.TfFilter { TransformationDefName = TransformationDefName.MultipleXmlToSingleXml.ToString(), FilterDefName = FilterDefName.SurroundWith.ToString(), DuplicateFilterAllowed = false, Obligate = false });

			TfFiltersTable.Add(new DTO.TfFilter { TransformationDefName = TransformationDefName.PictureToPicture.ToString(), FilterDefName = FilterDefName.Rotate.ToString(), DuplicateFilterAllowed = true, Obligate = false });
			TfFiltersTable.Add(new DTO.TfFilter { TransformationDefName = TransformationDefName.PictureToPicture.ToString(), FilterDefName = FilterDefName.Crop.ToString(), DuplicateFilterAllowed = true, Obligate = false });
			TfFiltersTable.Add(new DTO.TfFilter { TransformationDefName = TransformationDefName.PictureToPicture.ToString(), FilterDefName = FilterDefName.Resize.ToString(), DuplicateFilterAllowed = true, Obligate = false });
			TfFiltersTable.Add(new DTO.TfFilter { TransformationDefName = TransformationDefName.PictureToPicture.ToString(), FilterDefName = FilterDefName.Border.ToString(), DuplicateFilterAllowed = true, Obligate = false });
			TfFiltersTable.Add(new DTO.TfFilter { TransformationDefName = TransformationDefName.PictureToPicture.ToString(), FilterDefName = FilterDefName.Displaymode.ToString(), DuplicateFilterAllowed = false, Obligate = false });

			// XmlToChn and XmlToXml both accept Xslt and EmbeddedSource, and each of those entries
			// allows duplicates.
			TfFiltersTable.Add(new DTO.TfFilter { TransformationDefName = TransformationDefName.XmlToChn.ToString(), FilterDefName = FilterDefName.Xslt.ToString(), DuplicateFilterAllowed = true, Obligate = false });
			TfFiltersTable.Add(new DTO.TfFilter { TransformationDefName = TransformationDefName.XmlToChn.ToString(), FilterDefName = FilterDefName.ChannelTemplate.ToString(), DuplicateFilterAllowed = false, Obligate = false });
			TfFiltersTable.Add(new DTO.TfFilter { TransformationDefName = TransformationDefName.XmlToChn.ToString(), FilterDefName = FilterDefName.EmbeddedSource.ToString(), DuplicateFilterAllowed = true, Obligate = false });

			// XmlToDatabase marks DbConnection and DbTable as Obligate, but not its two query
			// filters.
			TfFiltersTable.Add(new DTO.TfFilter { TransformationDefName = TransformationDefName.XmlToDatabase.ToString(), FilterDefName = FilterDefName.DbConnection.ToString(), DuplicateFilterAllowed = false, Obligate = true });
			TfFiltersTable.Add(new DTO.TfFilter { TransformationDefName = TransformationDefName.XmlToDatabase.ToString(), FilterDefName = FilterDefName.DbTable.ToString(), DuplicateFilterAllowed = false, Obligate = true });
			TfFiltersTable.Add(new DTO.TfFilter { TransformationDefName = TransformationDefName.XmlToDatabase.ToString(), FilterDefName = FilterDefName.DbInsertQuery.ToString(), DuplicateFilterAllowed = false, Obligate = false });
			TfFiltersTable.Add(new DTO.TfFilter { TransformationDefName = TransformationDefName.XmlToDatabase.ToString(), FilterDefName = FilterDefName.DbUpdateQuery.ToString(), DuplicateFilterAllowed = false, Obligate = false });

			TfFiltersTable.Add(new DTO.TfFilter { TransformationDefName = TransformationDefName.XmlToXml.ToString(), FilterDefName = FilterDefName.Xslt.ToString(), DuplicateFilterAllowed = true, Obligate = false });
			TfFiltersTable.Add(new DTO.TfFilter { TransformationDefName = TransformationDefName.XmlToXml.ToString(), FilterDefName = FilterDefName.Encryption.ToString(), DuplicateFilterAllowed = true, Obligate = false });
			TfFiltersTable.Add(new DTO.TfFilter { TransformationDefName = TransformationDefName.XmlToXml.ToString(), FilterDefName = FilterDefName.EmbeddedSource.ToString(), DuplicateFilterAllowed = true, Obligate = false });

			// DbConnection is shared with XmlToDatabase. Here the connection, table and insert
			// query are Obligate, and only TwitterStreamParameters is not.
			TfFiltersTable.Add(new DTO.TfFilter { TransformationDefName = TransformationDefName.TwitterToDatabase.ToString(), FilterDefName = FilterDefName.DbConnection.ToString(), DuplicateFilterAllowed = false, Obligate = true });
			TfFiltersTable.Add(new DTO.TfFilter { TransformationDefName = TransformationDefName.TwitterToDatabase.ToString(), FilterDefName = FilterDefName.TdTable.ToString(), DuplicateFilterAllowed = false, Obligate = true});
			TfFiltersTable.Add(new DTO.TfFilter { TransformationDefName = TransformationDefName.TwitterToDatabase.ToString(), FilterDefName = FilterDefName.TdInsertQuery.ToString(), DuplicateFilterAllowed = false, Obligate = true});
			TfFiltersTable.Add(new DTO.TfFilter { TransformationDefName = TransformationDefName.TwitterToDatabase.ToString(), FilterDefName = FilterDefName.TwitterStreamParameters.ToString(), DuplicateFilterAllowed = false, Obligate = false });

			// TwitterToXml has a single entry, which is Obligate.
			TfFiltersTable.Add(new DTO.TfFilter { TransformationDefName = TransformationDefName.TwitterToXml.ToString(), FilterDefName = FilterDefName.TwitterSearch.ToString(), DuplicateFilterAllowed = false, Obligate = true });

			TfFiltersTable.Add(new DTO.TfFilter { TransformationDefName = TransformationDefName.MultipleTextToSingleText.ToString(), FilterDefName = FilterDefName.TextSurroundWith.ToString(), DuplicateFilterAllowed = false, Obligate = false });

			// JsonToXml reuses the SurroundWith definition of MultipleXmlToSingleXml as a separate
			// entry.
			TfFiltersTable.Add(new DTO.TfFilter { TransformationDefName = TransformationDefName.JsonToXml.ToString(), FilterDefName = FilterDefName.SurroundWith.ToString(), DuplicateFilterAllowed = false, Obligate = false });

			// Added apart from the other XmlToXml rows, so it comes last in that transformation's
			// list.
			TfFiltersTable.Add(new DTO.TfFilter { TransformationDefName = TransformationDefName.XmlToXml.ToString(), FilterDefName = FilterDefName.FindAndReplace.ToString(), DuplicateFilterAllowed = true, Obligate = false });

			// SendData accepts only DataSelection, marked neither duplicate-allowed nor Obligate.
			TfFiltersTable.Add(new DTO.TfFilter { TransformationDefName = TransformationDefName.SendData.ToString(), FilterDefName = FilterDefName.DataSelection.ToString(), DuplicateFilterAllowed = false, Obligate = false });

			// set label
			TfFiltersTable.ForEach(delegate(DTO.TfFilter tF)
			{
				// Labels come from FilterDef at build time, so every FilterDefName in the table
				// needs a FilterDef lookup that returns an object. The label is copied once, so
				// later changes to a FilterDef's Label are not seen here.
				tF.Label = FilterDef.GetByFilterDefName(tF.FilterDefName).Label;
			});

			return TfFiltersTable;
			}
		}
	}
}
