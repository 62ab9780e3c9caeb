/*
 * Builds in code a two-row view: a carousel of accounts with a page indicator above a wrapping
 * history list, each under a pull-to-refresh with an empty-state message, all bound to this view's
 * BindingContext.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace NorvoNix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HistoriqueView : ContentView
    {
        private HistoriqueView HistoriqueBanqueView;
        private IndicatorView indicatorViewAccount;
        private FlexLayout AccountList;

        public HistoriqueView()
        {
            InitializeComponent();
            // Every binding uses this view as its source with a "BindingContext." path, so the
            // bindings resolve against this model even though it is set after the view tree is
            // built.
            BindingContext = new HistoriqueBankViewModel();
        }

        private object CreateAccountItem() => new AccountItemTemplate { parentValues = new object[] { this } }.LoadDataTemplate();
        private object CreateHistoryItem() => new HistoryItemTemplate { parentValues = new object[] { this } }.LoadDataTemplate();

        private void InitializeComponent()
        {
            INameScope nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);

            HistoriqueBanqueView = this;
            StyleId = StyleId ?? "HistoriqueBanqueView";
            nameScope.RegisterName("HistoriqueBanqueView", this);

            indicatorViewAccount = new IndicatorView { StyleId = "indicatorViewAccount" };
            nameScope.RegisterName("indicatorViewAccount", indicatorViewAccount);

            AccountList = new FlexLayout { StyleId = "AccountList" };
            nameScope.RegisterName("AccountList", AccountList);

            BackgroundColor = Color.White;
            Margin = new Thickness(0, 50, 0, 0);
            HeightRequest = 1000;
            WidthRequest = 1000;

            var contentGrid = new Grid
            {
                Margin = new Thickness(0, 10, 0, 0),
                RowSpacing = 5
            };
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(120) });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            // Accounts carousel
            var accountCarousel = new CarouselView
            {
                IndicatorView = indicatorViewAccount,
                PeekAreaInsets = new Thickness(0),
                ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal)
                {
                    SnapPointsAlignment = SnapPointsAlignment.Center,
                    SnapPointsType = SnapPointsType.MandatorySingle,
                    ItemSpacing = 0
                },
                ItemTemplate = new DataTemplate(CreateAccountItem)
            };
            accountCarousel.SetBinding(CarouselView.CurrentItemChangedCommandProperty, new Binding("BindingContext.CurrentAccountChangeCommand", source: this));
            accountCarousel.SetBinding(CarouselView.CurrentItemProperty, new Binding("BindingContext.SelectedAccount", source: this));
            accountCarousel.SetBinding(ItemsView.ItemsSourceProperty, new Binding("BindingContext.UserAccountList", source: this));

            var emptyAccountMessage = new Label { HorizontalOptions = LayoutOptions.Center };
            emptyAccountMessage.SetBinding(Label.TextProperty, new Binding("BindingContext.GetAccountMessage", source: this));

            var emptyAccountGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            emptyAccountGrid.SetBinding(IsVisibleProperty, new Binding("BindingContext.EmptyAccountList", source: this));
            emptyAccountGrid.Children.Add(new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Children =
                {
                    new Image
                    {
                        Source = "empty.png",
                        WidthRequest = 40,
                        HeightRequest = 40,
                        HorizontalOptions = LayoutOptions.Center
                    },
                    emptyAccountMessage
                }
            });

            var accountGrid = new Grid();
            accountGrid.Children.Add(accountCarousel);
            accountGrid.Children.Add(emptyAccountGrid);

            var accountRefresh = new RefreshView { Content = accountGrid };
            accountRefresh.SetBinding(RefreshView.IsRefreshingProperty, new Binding("BindingContext.HaveAccount", source: this));
            accountRefresh.SetBinding(RefreshView.CommandProperty, new Binding("BindingContext.ReloadAccountCommand", source: this));

            indicatorViewAccount.SelectedIndicatorColor = (Color)Application.Current.Resources["PrimaryColor"];
            indicatorViewAccount.IndicatorColor = (Color)Application.Current.Resources["SecondaryTextColor"];
            indicatorViewAccount.IndicatorSize = 10;

            var indicatorFrame = new Frame
            {
                BorderColor = (Color)Application.Current.Resources["Transparent"],
                CornerRadius = 20,
                HasShadow = true,
                HeightRequest = 10,
                BackgroundColor = (Color)Application.Current.Resources["PrimaryTextColor"],
                Padding = new Thickness(2),
                Content = indicatorViewAccount
            };

            var accountFrame = new Frame
            {
                Padding = new Thickness(8),
                Content = new StackLayout
                {
                    Spacing = 0,
                    Margin = new Thickness(-8, -8, -8, 0),
                    Children = { accountRefresh, indicatorFrame }
                }
            };

            var accountRow = new Grid();
            Grid.SetRow(accountRow, 0);
            accountRow.Children.Add(accountFrame);
            contentGrid.Children.Add(accountRow);

            // History list
            AccountList.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("BindingContext.UserBankHistory", source: this));
            AccountList.Wrap = FlexWrap.Wrap;
            AccountList.Direction = FlexDirection.Row;
            AccountList.JustifyContent = FlexJustify.Start;
            AccountList.AlignItems = FlexAlignItems.Center;
            AccountList.AlignContent = FlexAlignContent.Start;
            BindableLayout.SetItemTemplate(AccountList, new DataTemplate(CreateHistoryItem));

            var emptyHistoryMessage = new Label { HorizontalOptions = LayoutOptions.Center };
            emptyHistoryMessage.SetBinding(Label.TextProperty, new Binding("BindingContext.GetHistoryMessage", source: this));

            var emptyHistoryGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            emptyHistoryGrid.SetBinding(IsVisibleProperty, new Binding("BindingContext.EmptyHistory", source: this));
            emptyHistoryGrid.Children.Add(new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Children =
                {
                    new Image
                    {
                        Source = "empty.png",
                        WidthRequest = 40,
                        HeightRequest = 40,
                        HorizontalOptions = LayoutOptions.Center
                    },
                    emptyHistoryMessage
                }
            });

            var historyGrid = new Grid();
            historyGrid.Children.Add(new ScrollView { Content = AccountList });
            historyGrid.Children.Add(emptyHistoryGrid);

            var historyRefresh = new RefreshView { Content = historyGrid };
            historyRefresh.SetBinding(RefreshView.IsRefreshingProperty, new Binding("BindingContext.HaveHistory", source: this));
            historyRefresh.SetBinding(RefreshView.CommandProperty, new Binding("BindingContext.ReloadHistoryCommand", source: this));

            var historyRow = new Grid { Margin = new Thickness(5) };
            Grid.SetRow(historyRow, 1);
            historyRow.Children.Add(historyRefresh);
            contentGrid.Children.Add(historyRow);

            var rootGrid = new Grid();
            rootGrid.Children.Add(contentGrid);
            Content = rootGrid;
        }
    }
}
