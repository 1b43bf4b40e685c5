/*
 * Contract for cleaning up a marker and reacting to text documents opening and closing.
 */
using DevExpress.CodeRush.Core;

namespace ElneTra {
	interface IMarkerHelper {
		void CleanUp();
		void TextDocumentClosing();
		void TextDocumentOpening(TextDocument document);
	}
}
