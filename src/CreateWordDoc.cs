using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using A = DocumentFormat.OpenXml.Drawing;
using DW = DocumentFormat.OpenXml.Drawing.Wordprocessing;
using PIC = DocumentFormat.OpenXml.Drawing.Pictures;

namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// A Word document made from a template (.dotx) with the Open XML SDK: text and images are put
    /// at the template's bookmarks, and the document is shown with the program the system opens
    /// .docx files with. Until it is shown, the document lives in a file in the temporary folder.
    /// </summary>
    public class CreateWordDoc
    {
        private WordprocessingDocument _document;
        private string _fileName;

        #region 构造函数
        public CreateWordDoc(String dotFileName, Boolean visible) {
            CreateDoc(dotFileName, visible);
        }

        private void CreateDoc(String dotFileName, Boolean visible) {
            _fileName = Path.Combine(Path.GetTempPath(),
                Path.GetFileNameWithoutExtension(dotFileName) + "_" + Guid.NewGuid().ToString("N") + ".docx");
            File.Copy(dotFileName, _fileName);
            _document = WordprocessingDocument.Open(_fileName, true);
            _document.ChangeDocumentType(DocumentFormat.OpenXml.WordprocessingDocumentType.Document);
            SetDocVisible(visible);
        }
        #endregion

        /// <summary>
        /// The file name of the new document.
        /// </summary>
        public string FileName
        {
            get { return _fileName; }
        }

        /// <summary>
        /// Showing saves and closes the document, so the program that opens it can write to it.
        /// </summary>
        public void SetDocVisible(Boolean visible) {
            if (visible && _document != null)
            {
                _document.Dispose();
                _document = null;
                Process.Start(_fileName);
            }
        }

        public void ReplaceBookmarkText(String bookmarkName, Object value)
        {
            BookmarkStart start = ClearBookmark(bookmarkName);
            if (start != null)
            {
                Text text = new Text(value == null ? "" : value.ToString());
                text.Space = SpaceProcessingModeValues.Preserve;
                start.InsertAfterSelf(new Run(text));
            }
        }

        public void ReplaceBookmarkImage(String bookmarkName, BitmapSource value)
        {
            BookmarkStart start = ClearBookmark(bookmarkName);
            if (start == null || value == null)
            {
                return;
            }

            MainDocumentPart mainPart = _document.MainDocumentPart;
            ImagePart imagePart = mainPart.AddImagePart(ImagePartType.Png);
            using (MemoryStream stream = new MemoryStream())
            {
                PngBitmapEncoder encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(value));
                encoder.Save(stream);
                stream.Position = 0;
                imagePart.FeedData(stream);
            }

            // One pixel at 96 dpi is 9525 EMU.
            long cx = (long)(value.PixelWidth * 96.0 / value.DpiX * 9525);
            long cy = (long)(value.PixelHeight * 96.0 / value.DpiY * 9525);
            uint id = (uint)mainPart.Document.Descendants<DW.DocProperties>().Count() + 1;
            string name = bookmarkName + ".png";

            Drawing drawing = new Drawing(
                new DW.Inline(
                    new DW.Extent() { Cx = cx, Cy = cy },
                    new DW.DocProperties() { Id = id, Name = name },
                    new A.Graphic(
                        new A.GraphicData(
                            new PIC.Picture(
                                new PIC.NonVisualPictureProperties(
                                    new PIC.NonVisualDrawingProperties() { Id = 0U, Name = name },
                                    new PIC.NonVisualPictureDrawingProperties()),
                                new PIC.BlipFill(
                                    new A.Blip() { Embed = mainPart.GetIdOfPart(imagePart) },
                                    new A.Stretch(new A.FillRectangle())),
                                new PIC.ShapeProperties(
                                    new A.Transform2D(
                                        new A.Offset() { X = 0L, Y = 0L },
                                        new A.Extents() { Cx = cx, Cy = cy }),
                                    new A.PresetGeometry(new A.AdjustValueList()) { Preset = A.ShapeTypeValues.Rectangle }))
                        ) { Uri = "http://schemas.openxmlformats.org/drawingml/2006/picture" })
                ) { DistanceFromTop = 0U, DistanceFromBottom = 0U, DistanceFromLeft = 0U, DistanceFromRight = 0U });

            start.InsertAfterSelf(new Run(drawing));
        }

        /// <summary>
        /// Saves and closes the document if it is still open.
        /// </summary>
        public void Dispose()
        {
            if (_document != null)
            {
                _document.Dispose();
                _document = null;
            }
        }

        /// <summary>
        /// Removes what stands between a bookmark's start and its end in the same paragraph, and
        /// returns the start, or null when the document has no such bookmark.
        /// </summary>
        private BookmarkStart ClearBookmark(string bookmarkName)
        {
            BookmarkStart start = _document.MainDocumentPart.Document.Descendants<BookmarkStart>()
                .FirstOrDefault(b => b.Name == bookmarkName);
            if (start != null)
            {
                OpenXmlElement next = start.NextSibling();
                while (next != null && !(next is BookmarkEnd && ((BookmarkEnd)next).Id == start.Id))
                {
                    OpenXmlElement following = next.NextSibling();
                    next.Remove();
                    next = following;
                }
            }
            return start;
        }
    }
}
