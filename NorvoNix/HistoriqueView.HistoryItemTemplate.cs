using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NorvoNix {
    public partial class HistoriqueView : ContentView {

        private sealed partial class HistoryItemTemplate {
            /// <summary>
            /// Elements searched for resources, in order, before the application dictionary. It
            /// must be set before LoadDataTemplate runs.
            /// </summary>
            internal object[] parentValues;

            /// <summary>
            /// Called once for every history item. Each call builds a new card, and views from one
            /// card must not be moved into another.
            /// </summary>
            internal object LoadDataTemplate() {
                // Worked out once and reused by every label on the card, so all the text shares
                // one size.
                double smallSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));

                var card = new Frame
                {
                    Margin = new Thickness(1),
                    BackgroundColor = (Color)FindResource("PrimaryTextColor"),
                    WidthRequest = 1000
                };

                var content = new Grid();
                content.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
                content.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var logo = new Image
                {
                    Source = ImageSource.FromFile("logoclient.png"),
                    HeightRequest = 60,
                    WidthRequest = 60,
                    Margin = new Thickness(0, 0, 10, 0)
                };
                // The logo sets no column, so it lands in the fixed 60-wide column 0.
                content.Children.Add(logo);

                var detailsStack = new StackLayout();
                // The details take the star column, which is whatever width is left after column
                // 0.
                Grid.SetColumn(detailsStack, 1);

                var libelleLabel = new Label();
                libelleLabel.SetBinding(Label.TextProperty, new Binding("Libelle"));
                libelleLabel.TextColor = (Color)FindResource("PrimaryColor");
                libelleLabel.FontSize = smallSize;
                libelleLabel.MaxLines = 1;
                libelleLabel.LineBreakMode = LineBreakMode.TailTruncation;
                libelleLabel.FontFamily = (string)FindResource("RobotoRegular");
                detailsStack.Children.Add(libelleLabel);

                var dateStack = new StackLayout { Orientation = StackOrientation.Horizontal };

                var dateCaptionLabel = new Label();
                // Bound to the translation rather than set as fixed text, so the caption follows
                // the translation for "Date".
                dateCaptionLabel.SetBinding(Label.TextProperty, Translate("Date"));
                dateCaptionLabel.TextColor = (Color)FindResource("SubTextColor");
                dateCaptionLabel.FontSize = smallSize;
                dateCaptionLabel.MaxLines = 1;
                dateCaptionLabel.LineBreakMode = LineBreakMode.TailTruncation;
                dateCaptionLabel.FontFamily = (string)FindResource("RobotoRegular");
                dateStack.Children.Add(dateCaptionLabel);

                var dateMouvementLabel = new Label();
                // The binding has no format string, so the date shows the bound value's own text
                // form.
                dateMouvementLabel.SetBinding(Label.TextProperty, new Binding("DateMouvement"));
                dateMouvementLabel.TextColor = (Color)FindResource("SubTextColor");
                dateMouvementLabel.FontSize = smallSize;
                dateMouvementLabel.MaxLines = 1;
                dateMouvementLabel.LineBreakMode = LineBreakMode.TailTruncation;
                dateMouvementLabel.FontFamily = (string)FindResource("RobotoRegular");
                dateStack.Children.Add(dateMouvementLabel);

                detailsStack.Children.Add(dateStack);

                var amountStack = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };

                var amountCaptionLabel = new Label();
                amountCaptionLabel.SetBinding(Label.TextProperty, Translate("Montant"));
                amountCaptionLabel.TextColor = (Color)FindResource("PrimaryGreen");
                amountCaptionLabel.FontSize = smallSize;
                amountCaptionLabel.MaxLines = 1;
                amountCaptionLabel.LineBreakMode = LineBreakMode.TailTruncation;
                amountCaptionLabel.FontFamily = (string)FindResource("RobotoRegular");
                amountStack.Children.Add(amountCaptionLabel);

                var montantLabel = new Label();
                montantLabel.SetBinding(Label.TextProperty, new Binding("Montant"));
                montantLabel.TextColor = (Color)FindResource("PrimaryGreen");
                montantLabel.FontSize = smallSize;
                montantLabel.MaxLines = 1;
                montantLabel.LineBreakMode = LineBreakMode.TailTruncation;
                montantLabel.FontFamily = (string)FindResource("RobotoRegular");
                amountStack.Children.Add(montantLabel);

                var currencyLabel = new Label();
                // Fixed text, so every amount is shown as XAF whatever the bound item holds.
                currencyLabel.Text = "XAF";
                currencyLabel.TextColor = (Color)FindResource("PrimaryGreen");
                currencyLabel.FontSize = smallSize;
                currencyLabel.MaxLines = 1;
                currencyLabel.LineBreakMode = LineBreakMode.TailTruncation;
                currencyLabel.FontFamily = (string)FindResource("RobotoRegular");
                amountStack.Children.Add(currencyLabel);

                var sensLabel = new Label();
                sensLabel.SetBinding(Label.TextProperty, new Binding("Sens"));
                sensLabel.TextColor = (Color)FindResource("PrimaryGreenLight");
                // EndAndExpand pushes the direction label to the far end of the horizontal row,
                // after the currency.
                sensLabel.HorizontalOptions = LayoutOptions.EndAndExpand;
                sensLabel.FontFamily = (string)FindResource("RobotoBlack");
                sensLabel.HorizontalTextAlignment = TextAlignment.End;
                sensLabel.FontSize = smallSize;
                amountStack.Children.Add(sensLabel);

                detailsStack.Children.Add(amountStack);
                content.Children.Add(detailsStack);
                card.Content = content;
                return card;
            }

            /// <summary>
            /// Calls the markup extension directly with no service provider and uses the binding it
            /// returns.
            /// </summary>
            private static BindingBase Translate(string key) {
                return new TranslateExtension { Text = key }.ProvideValue(null);
            }

            /// <summary>
            /// Searches the captured parents in order, and the first one whose own Resources define
            /// the key wins. Parents that are not VisualElements are skipped. If none has the key,
            /// the application dictionary is used, and its indexer throws when the key is missing
            /// there too.
            /// </summary>
            private object FindResource(string key) {
                if (parentValues != null)
                {
                    foreach (var parent in parentValues)
                    {
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                            return value;
                    }
                }
                return Application.Current.Resources[key];
            }
        }
    }
}
