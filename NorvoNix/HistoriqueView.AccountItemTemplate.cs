/*
 * Builds in code the visual tree for one account card: a shadowed frame holding a two-column grid,
 * with a fixed-width logo on the left and, on the right, labels for the account name, type, number
 * and an amount row. LoadDataTemplate assembles the tree from the top down and uses
 * CreateInfoLabel and CreateAmountLabel for the repeated label styles. Every color and font is
 * looked up through FindResource, which searches the elements in parentValues before the
 * application's resources. Binding paths are relative to the card's BindingContext, so the data
 * item must expose AccountName, AccountType.Libelle, AccountNumber, Balance and Sens.
 */
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NorvoNix
{
    public partial class HistoriqueView : ContentView
    {
        private sealed partial class AccountItemTemplate
        {
            /// <summary>
            /// Resource scopes for FindResource, searched in array order; when null, lookups go
            /// straight to the application resources.
            /// </summary>
            internal object[] parentValues;
            /// <summary>
            /// Each call builds a new tree and returns the root Frame, so cards never share element
            /// instances.
            /// </summary>
            internal object LoadDataTemplate()
            {
                Frame frame = new Frame
                {
                    HasShadow = true,
                    CornerRadius = 5f,
                    BackgroundColor = (Color)FindResource("PrimaryTextColor"),
                    Padding = new Thickness(10, 10, 10, 5)
                };

                FlexLayout cardLayout = new FlexLayout
                {
                    JustifyContent = FlexJustify.SpaceAround,
                    Direction = FlexDirection.Column
                };

                Grid grid = new Grid();
                // The first column is fixed at 100 units to hold the 60x60 logo, and the star
                // column takes the remaining width. The logo gets no column setting, so it stays
                // in column 0.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                Image logo = new Image
                {
                    Source = "logoclient.png",
                    HeightRequest = 60,
                    WidthRequest = 60,
                    Margin = new Thickness(0, 0, 0, 0)
                };
                grid.Children.Add(logo);

                StackLayout details = new StackLayout
                {
                    Padding = new Thickness(5, 0),
                    Orientation = StackOrientation.Vertical,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.Center
                };
                // Without this, the details would sit in column 0 on top of the logo.
                Grid.SetColumn(details, 1);

                FlexLayout infoLayout = new FlexLayout
                {
                    JustifyContent = FlexJustify.SpaceAround,
                    Direction = FlexDirection.Column,
                    AlignItems = FlexAlignItems.Start,
                    Padding = new Thickness(5)
                };
                infoLayout.Children.Add(CreateInfoLabel("AccountName", "RobotoRegular", NamedSize.Caption));
                infoLayout.Children.Add(CreateInfoLabel("AccountType.Libelle", "RobotoRegular", NamedSize.Caption));
                infoLayout.Children.Add(CreateInfoLabel("AccountNumber", "RobotoBold", NamedSize.Small));

                StackLayout amountLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };

                Label amountCaption = CreateAmountLabel();
                // The caption text comes from the TranslateExtension binding for the key "Montant"
                // rather than a fixed string.
                BindingBase translation = new TranslateExtension { Text = "Montant" }.ProvideValue(null);
                amountCaption.SetBinding(Label.TextProperty, translation);
                amountLayout.Children.Add(amountCaption);

                Label balance = CreateAmountLabel();
                balance.SetBinding(Label.TextProperty, "Balance");
                amountLayout.Children.Add(balance);

                Label currency = CreateAmountLabel();
                // This text is a literal, not a binding, so every card shows the same currency.
                currency.Text = "XAF";
                amountLayout.Children.Add(currency);

                // EndAndExpand pushes the Sens text to the right end of the horizontal amount row.
                Label direction = new Label
                {
                    TextColor = (Color)FindResource("PrimaryGreenLight"),
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    FontFamily = (string)FindResource("RobotoBlack"),
                    HorizontalTextAlignment = TextAlignment.End,
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                };
                direction.SetBinding(Label.TextProperty, "Sens");
                amountLayout.Children.Add(direction);

                // The amount row is added after the three info labels, so the column FlexLayout
                // places it below them.
                infoLayout.Children.Add(amountLayout);
                details.Children.Add(infoLayout);
                grid.Children.Add(details);
                cardLayout.Children.Add(grid);
                frame.Content = cardLayout;
                return frame;
            }

            /// <summary>
            /// Produces one centered, single-line label that truncates at the tail. Path is a
            /// binding path on the BindingContext, and fontKey is a resource key resolved like the
            /// colors.
            /// </summary>
            private Label CreateInfoLabel(string path, string fontKey, NamedSize size)
            {
                Label label = new Label
                {
                    TextColor = (Color)FindResource("PrimaryColor"),
                    MaxLines = 1,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    FontFamily = (string)FindResource(fontKey),
                    HorizontalOptions = LayoutOptions.Center,
                    CharacterSpacing = 1.1,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontSize = Device.GetNamedSize(size, typeof(Label))
                };
                label.SetBinding(Label.TextProperty, path);
                return label;
            }

            /// <summary>
            /// Shared style for the caption, balance and currency labels. Their text is set by the
            /// caller.
            /// </summary>
            private Label CreateAmountLabel()
            {
                return new Label
                {
                    TextColor = (Color)FindResource("PrimaryGreen"),
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    MaxLines = 1,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    FontFamily = (string)FindResource("RobotoRegular")
                };
            }

            private object FindResource(string key)
            {
                if (parentValues != null)
                {
                    foreach (object parent in parentValues)
                    {
                        // Entries that are not VisualElements, or that have no Resources, are
                        // skipped. The first dictionary containing the key wins.
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out object value))
                        {
                            return value;
                        }
                    }
                }
                // This is reached only when no parent scope holds the key; a key missing here as
                // well fails at this indexer.
                return Application.Current.Resources[key];
            }
        }
    }
}
