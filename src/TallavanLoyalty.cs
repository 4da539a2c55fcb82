/*
 * Connects a loyalty, voucher and gift card backend to the point-of-sale front end as a plugin.
 * The constructor prepares the local databases and the culture. It then creates one
 * TallavanUploader, which the three payment processors and the order status notifier all share,
 * and registers processors, buttons, menu items and notification handlers into one
 * CompositeDisposable. Dispose releases that collection after stopping the WPF dispatcher thread.
 * At runtime the handlers work on order data kept in PluginHelpers.TallavanStorage: going to
 * payment re-redeems stored vouchers and clears gift cards, cheque printing appends gift card
 * balances, session closing wipes the storage, and opening the order screen cancels point
 * reservations.
 */
using Resto.Front.Api;
using Resto.Front.Api.DalneNix.Properties;
using Resto.Front.Api.DalneNix.Sql;
using Resto.Front.Api.Attributes;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Cheques;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Organization.Sections;
using Resto.Front.Api.Data.Screens;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.Extensions;
using Resto.Front.Api.OperationContexts;
using Resto.Front.Api.UI;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Threading;
using System.Xml.Linq;

namespace Resto.Front.Api.DalneNix
{
    /// <summary>
    /// Plugin entry point: all wiring happens in the constructor, and all teardown happens in
    /// Dispose.
    /// </summary>
    [PluginLicenseModuleId(21047018)]
    public sealed class TallavanLoyalty : IFrontPlugin
    {
        #region Cтруктуры
        /// <summary>
        /// Every registration, processor and the uploader are added here, so that one Dispose call
        /// releases them all together.
        /// </summary>
        private CompositeDisposable subscriptions;
        private readonly ITerminal terminal;
        /// <summary>
        /// Single backend client, created once in the constructor and handed to every processor and
        /// to the notifier. Any handler that talks to the server goes through this instance.
        /// </summary>
        private TallavanUploader uploader;
        private OrderStatusChangeNotifier _orderStatusChangeNotifier;

        //Region Payment
        private PaymentProcessors.TallavanPaymentProcessor _tallavanPaymentProcessor;
        /// <summary>
        /// Its PaymentSystemName is the prefix of the discount-conflict popups on the order,
        /// payment and navigation screens.
        /// </summary>
        private PaymentProcessors.TallavanDiscountProcessor _tallavanDiscountProcessor;
        private PaymentProcessors.TallavanGiftCardProcessor _tallavanGiftCardProcessor;

        /// <summary>
        /// Text selector passed to ShowChooserPopup, so each menu entry is shown by its Name.
        /// </summary>
        private readonly Func<PluginMenu, string> pluginMenuName = item => item.Name;
        #endregion

        #region Инициализация плагина
        /// <summary>
        /// Any exception other than the two caught below leaves the constructor, and the plugin
        /// does not finish starting.
        /// </summary>
        public TallavanLoyalty()
        {
            #region Build Database
            // The SQL engine is initialized before either context creates its database, because
            // both CreateDB calls depend on it.
            SQLCompact.SQL40.Initialize();
            TallavanContext.CreateDB();
            QueueContext.CreateDB();
            #endregion

            // Read once and kept in a readonly field, so the host terminal is fixed for the life
            // of the plugin.
            this.terminal = PluginContext.Operations.GetHostTerminal();

            var settings = PluginContext.Operations.GetHostTerminalSettings();
            var culture = settings.Culture;
            // These set the constructor thread and the defaults for threads created later, so the
            // formatting done later on new threads uses the host culture.
            Thread.CurrentThread.CurrentUICulture = culture;
            Thread.CurrentThread.CurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
            CultureInfo.DefaultThreadCurrentCulture = culture;

            // The same culture is passed for both arguments, so the settings lookup inside the
            // method is skipped and the UI culture ends up equal to the formatting culture.
            ReinitializeCultureSubscribe(culture, culture);

            PluginHelpers.InitializeCollection();
            this.subscriptions = new CompositeDisposable();

            try
            {
                var infoMessages = new List<string>();
                // A payment type that is not configured only adds a warning. Start-up goes on and
                // the processors are still created and registered.
                if (PaymentProcessors.TallavanPaymentProcessor.PaymentType == null)
                {
                    infoMessages.Add("TallavanPayment payment type not configured");
                }

                if (PaymentProcessors.TallavanDiscountProcessor.PaymentType == null)
                {
                    infoMessages.Add("TallavanDiscount payment type not configured");
                }

                if (PaymentProcessors.TallavanGiftCardProcessor.PaymentType == null)
                {
                    infoMessages.Add("Tallavan GiftCard payment type not configured");
                }

                // All missing types are joined into one comma-separated warning, for example
                // "TallavanPayment payment type not configured,Tallavan GiftCard payment type not
                // configured" when two are missing.
                if (infoMessages.Any())
                {
                    PluginContext.Log.Warn(string.Join(",", infoMessages));
                }

                // The uploader must exist before the processors and the notifier, because each one
                // gets it in its constructor.
                uploader = new TallavanUploader();
                _tallavanPaymentProcessor = new PaymentProcessors.TallavanPaymentProcessor(uploader);
                _tallavanDiscountProcessor = new PaymentProcessors.TallavanDiscountProcessor(uploader);
                _tallavanGiftCardProcessor = new PaymentProcessors.TallavanGiftCardProcessor(uploader);
                _orderStatusChangeNotifier = new OrderStatusChangeNotifier(uploader);

                #region Подписки

                // Item1 and Item2 of the notification become the culture and the UI culture.
                subscriptions.Add(PluginContext.Notifications.CurrentCultureChanged.Subscribe(cultures =>
                    {
                        ReinitializeCultureSubscribe(cultures.Item1, cultures.Item2);
                    })
                );

                // Added before the processors, so the uploader is disposed together with
                // everything else in Dispose.
                subscriptions.Add(uploader);
                
                //PaymentProcessors.TallavanPaymentProcessor
                subscriptions.Add(PluginContext.Operations.RegisterPaymentSystem(_tallavanPaymentProcessor, false));
                // The processor instance itself is also added, so it is disposed next to its
                // registration handle.
                subscriptions.Add(_tallavanPaymentProcessor);
                PluginContext.Log.Info("Loyalty processor '" + PaymentProcessors.TallavanPaymentProcessor.name +
                                       "': has registered.");
                //PaymentProcessors.TallavanDiscountProcessor
                subscriptions.Add(PluginContext.Operations.RegisterPaymentSystem(_tallavanDiscountProcessor, false));
                subscriptions.Add(_tallavanDiscountProcessor);
                PluginContext.Log.Info("Discount processor '" + PaymentProcessors.TallavanDiscountProcessor.name +
                                       "': has registered.");
                //PaymentProcessors.TallavanGiftCardProcessor
                subscriptions.Add(PluginContext.Operations.RegisterPaymentSystem(_tallavanGiftCardProcessor, false));
                subscriptions.Add(_tallavanGiftCardProcessor);
                PluginContext.Log.Info("GiftCard processor '" + PaymentProcessors.TallavanGiftCardProcessor.name +
                                       "': has registered.");

                //Menus changed
                subscriptions.Add(PluginContext.Notifications.ScreenChanged.Subscribe(ScreenChangedSubscribe));
                //Notifier
                subscriptions.Add(_orderStatusChangeNotifier);

                #region Подписка на печать чека
                //Подписка на закрытие сессии
                subscriptions.Add(PluginContext.Notifications.CafeSessionClosing.Subscribe(CafeSessionClosingSubscribe));


                //Подписка на открытие окна печати чека
                subscriptions.Add(PluginContext.Notifications.CashChequePrinting.Subscribe(
                    CashChequePrintingSubscribe));
                #endregion

                #region Заказ
                //Управление бонусными программами
                subscriptions.Add(PluginContext.Operations.AddButtonToOrderEditScreen(PluginHelpers.FrontName,
                    (obj) =>
                    {
                        //Кнопка на экране заказа
                        AddButtonToOrderEditScreen(obj);
                    }, PluginHelpers.TallavanButtonImage));

                // AddButtonToPaymentScreen returns a pair, and only its Item2 goes into
                // subscriptions, so that part is what Dispose releases.
                subscriptions.Add(PluginContext.Operations.AddButtonToPaymentScreen(PluginHelpers.FrontName,
                    false, true,
                    (obj) =>
                    {
                        //Кнопка на экране платежей
                        AddButtonToPaymentScreen(obj);
                    }, PluginHelpers.TallavanButtonImage).Item2);

                // Menu commands receive a (view manager, receipt printer) pair, which matches the
                // signatures of LoadProductsToTallavan and ReconnectTallavan.
                subscriptions.Add(PluginContext.Operations.AddButtonToPluginsMenu("Tallavan : Load products", LoadProductsToTallavan));

                subscriptions.Add(PluginContext.Operations.AddButtonToPluginsMenu("Tallavan : Reconnect", ReconnectTallavan));
                #endregion

                // Подписка на навигацию на экран оплаты
                subscriptions.Add(PluginContext.Notifications.NavigatingToPaymentScreen.Subscribe(NavigatingToPaymentScreenSubscribe));

                #endregion
                // Runs only after every registration has succeeded, because an exception above
                // jumps straight to a catch block.
                uploader.Reconnect();
            }
            #region Обработка исключений
            catch (LicenseRestrictionException lre)
            {
                // The registrations made before the exception stay in subscriptions and are still
                // released by Dispose.
                PluginContext.Log.Warn(lre.Message);
                return;
            }
            catch (PaymentSystemRegistrationException psre)
            {
                // This log line always names the payment processor, whichever of the three
                // registrations threw.
                PluginContext.Log.Warn("Loyalty system '" + PaymentProcessors.TallavanPaymentProcessor.name +
                                       "':  wasn't registered. Reason: " + psre.Message);
                // The early return skips InitializeUiDispatcher, so no WPF application exists
                // after this path.
                return;
            }
            #endregion
            // Reached only when the try block finished without one of the two caught exceptions.
            InitializeUiDispatcher();
        }

        public void Dispose()
        {
            // The dispatcher thread is stopped before the subscriptions are disposed.
            ShutdownUiDispatcher();
            subscriptions?.Dispose();
        }

        /// <summary>
        /// Метод создает диспетчер UI потока для того чтобы обновлять UI
        /// </summary>
        private static void InitializeUiDispatcher()
        {
            // Если UI диспетчер уже был создан то повторное создание UI диспетчера не требуется
            if (System.Windows.Application.Current != default(System.Windows.Application))
            {
                // An existing WPF Application in the process is reused, so at most one UI thread
                // is created.
                return;
            }

            using (var uiThreadStartedSignal = new ManualResetEvent(false))
            {
                // The thread owns the Application and blocks in app.Run until the dispatcher shuts
                // down.
                var thread = new Thread(() =>
                {
                    // OnExplicitShutdown keeps the dispatcher running when windows close. Only
                    // InvokeShutdown in ShutdownUiDispatcher ends it.
                    var app = new System.Windows.Application { ShutdownMode = System.Windows.ShutdownMode.OnExplicitShutdown };

                    System.Windows.StartupEventHandler startupHandler = null;
                    // The handler removes itself after signalling, so it runs at most once.
                    startupHandler = (s, e) =>
                    {
                        uiThreadStartedSignal.Set();
                        app.Startup -= startupHandler;
                    };

                    app.Startup += startupHandler;

                    app.Run();
                });

                // WPF needs a single-threaded apartment, and this must be set before Start.
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();

                // Blocks the constructor until Startup has fired, so Application.Current is set
                // before the plugin finishes starting. The using block disposes the event only
                // after this wait returns.
                uiThreadStartedSignal.WaitOne();
            }
        }

        /// <summary>
        /// Метод отключает UI диспетчер
        /// </summary>
        private static void ShutdownUiDispatcher()
        {
            // No dispatcher was started when the constructor returned early.
            if (System.Windows.Application.Current == null) return;
            // InvokeShutdown makes app.Run return on the UI thread, and Join then waits until that
            // thread has ended.
            System.Windows.Application.Current.Dispatcher.InvokeShutdown();
            System.Windows.Application.Current.Dispatcher.Thread.Join();
        }
        #endregion

        #region Кнопки 
        /// <summary>
        /// Обработка кнопки на экране редактирования заказа.
        /// </summary>
        /// <param name="obj">Заказ, сервис операций и вьюменеджер ресто</param>
        private void AddButtonToOrderEditScreen((IOrder, IOperationService, IViewManager) obj)
        {
            PluginContext.Log.Debug("AddButtonToOrderEditScreen  started.");
            // Vouchers are read from local storage by order id, not from the server.
            List<Vouchers> vouchers = PluginHelpers.TallavanStorage.GetAllVouchersInOrder(obj.Item1.Id);
            // When other discounts and stored vouchers are both present, this handler only shows
            // the popup and still opens the menu. The payment-screen handler returns instead.
            if (MenuHelper.GetOtherDiscounts(obj.Item1) && vouchers != null && vouchers.Any())
            {
                obj.Item3.ShowErrorPopup(_tallavanDiscountProcessor.PaymentSystemName + "\n" +
                                         Resources.Language
                                             .TallavanLoyalty_AddButtonToOrderEditScreen_OrderHadIikoDiscountRemoveIt);
            }
            // Offers the same PluginOrderScreenMenu entries that the payment-screen button shows.
            var selectedMenu = obj.Item3.ShowChooserPopup(Resources.Language.AddButtonToOrderEditScreen_DoAction,
                PluginMenu.PluginOrderScreenMenu, pluginMenuName, null, ButtonWidth.Narrow);
            // A default result ends the handler early, so the "finished" debug line is not written
            // on that path.
            if (selectedMenu == default(PluginMenu))
            {
                return;
            }

            // Any menu id other than these two does nothing, and the handler falls through to the
            // final log line.
            switch (selectedMenu.Id)
            {
                case PluginMenuId.LoyaltyPrograms:
                    // The last argument is false here, while the payment-screen handler passes
                    // true in the same call.
                    MenuHelper.AddOrDeleteUserInOrder(uploader, obj.Item1, obj.Item2, obj.Item3, false);
                    break;
                case PluginMenuId.VouchersPrograms:
                    MenuHelper.AddOrDeleteVoucherInOrder(uploader, obj.Item1, obj.Item2, obj.Item3, false);
                    break;
            }
            PluginContext.Log.Debug("AddButtonToOrderEditScreen finished.");

        }

        private void AddButtonToPaymentScreen((IOrder, IOperationService, IViewManager, (Guid, string, bool, string)) obj)
        {
            PluginContext.Log.Debug("AddButtonToPaymentScreen  started.");
            // Any other discount on the order blocks the menu on this screen, whether or not
            // vouchers are stored for the order.
            if (MenuHelper.GetOtherDiscounts(obj.Item1))
            {
                obj.Item3.ShowErrorPopup(_tallavanDiscountProcessor.PaymentSystemName + "\n" +
                                         Resources.Language.TallavanLoyalty_AddButtonToPaymentScreen_OrderHadOtherDiscount);
                return;
            }

            // The tuple's fourth item is not read here; only the order, operation service and view
            // manager are used.
            var selectedMenu = obj.Item3.ShowChooserPopup(Resources.Language.AddButtonToOrderEditScreen_DoAction,
                PluginMenu.PluginOrderScreenMenu, pluginMenuName, null, ButtonWidth.Narrow);
            if (selectedMenu == default(PluginMenu))
            {
                return;
            }

            switch (selectedMenu.Id)
            {
                case PluginMenuId.LoyaltyPrograms:
                    // Same actions as on the order edit screen, with the last argument set to
                    // true.
                    MenuHelper.AddOrDeleteUserInOrder(uploader, obj.Item1, obj.Item2, obj.Item3,true);
                    break;
                case PluginMenuId.VouchersPrograms:
                    MenuHelper.AddOrDeleteVoucherInOrder(uploader, obj.Item1, obj.Item2, obj.Item3, true);
                    break;
            }
            PluginContext.Log.Debug("AddButtonToPaymentScreen finished.");
        }
        #endregion

        #region Оплата
        /// <summary>
        /// Очищение БД
        /// </summary>
        /// <param name="obj"></param>
        private void CafeSessionClosingSubscribe((IReceiptPrinter, IViewManager) obj)
        {
            PluginContext.Log.Info("CafeSessionClosingSubscribe :: Cleaning database...");
            // Wipes all locally stored voucher and gift card data when the cafe session closes, so
            // nothing is carried into the next session.
            PluginHelpers.TallavanStorage.CleanDataBase();
            PluginContext.Log.Info("CafeSessionClosingSubscribe :: Database cleaned.");
        }
        #endregion

        #region Печать чека
        private CashCheque CashChequePrintingSubscribe(Guid orderId)
        {
            // An empty cheque is returned when the order has no stored gift cards, so nothing is
            // appended to the printout.
            CashCheque cheque = new CashCheque();
            List<GiftCards> giftCards = PluginHelpers.TallavanStorage.GetGiftCardsInOrder(orderId);
            if (giftCards!=null && giftCards.Any())
            {
                // The block is centred, starts with an np element and carries the front name as an
                // f1 title, followed by an f0 body.
                var resultCheck = new XElement("center");
                resultCheck.Add(new XElement("np"));
                resultCheck.Add(new XElement("f1", PluginHelpers.FrontName));
                var checkBody = new XElement("f0");
                PluginContext.Log.Debug("CashChequePrintingSubscribe :: started.");

                // A header pair (card number caption on the left, balance caption on the right) is
                // written, framed by line elements above the card rows and below them.
                checkBody.Add(new XElement("pair",
                    new XAttribute("left", Resources.Language.CashChequePrintingSubscribe_CardNo),
                    new XAttribute("right", Resources.Language.CashChequePrintingSubscribe_Balance)));
                checkBody.Add(new XElement("line"));
                foreach (GiftCards card in giftCards)
                {
                    // A card with a null balance prints "0.00"; 12.5 prints "12.50", with the
                    // decimal separator taken from the current culture, for example "12,50" under
                    // ru-RU.
                    checkBody.Add(new XElement("pair",
                        new XAttribute("left", PluginHelpers.MaskNumber(card.GiftCard, 4, 3)),
                        new XAttribute("right", card.Balance.GetValueOrDefault(0M).ToString("0.00"))));
                }
                checkBody.Add(new XElement("line"));
                resultCheck.Add(checkBody);
                // Placing the block in AfterCheque makes it print after the main cheque body.
                cheque.AfterCheque = resultCheck;
                PluginContext.Log.Debug("CashChequePrintingSubscribe :: finished.");
            }
            return cheque;
        }
        #endregion


        #region ИТЕРАТОР ДЛЯ ПОЛУЧЕНИЯ ПОЛНОГО СПИСКА ГРУПП В СПИСКЕ ПРОДУКТОВ ИИКО
        /// <summary>
        /// ИТЕРАТОР ДЛЯ ПОЛУЧЕНИЯ ПОЛНОГО СПИСКА ГРУПП В СПИСКЕ ПРОДУКТОВ ИИКО
        /// </summary>
        /// <param name="productGroup"></param>
        private IEnumerable<TallavanGroups> GetAndAddGroupsTree(IProductGroup productGroup)
        {
            // This is an iterator, so none of this runs until the caller enumerates it. The server
            // calls below therefore happen inside the caller's try block, in the order the caller
            // enumerates.
            var products = PluginContext.Operations.TryGetChildProductsByProductGroup(productGroup);
            // The group label has the form "(Number) Name", for example "(12) Drinks" for group
            // number 12 named Drinks. The same text is used as the lookup key on the server.
            TallavanGroups tallavanGroup = new TallavanGroups(0, "(" + productGroup.Number + ") " + productGroup.Name);
            var groups = uploader.GetProductGroups(new ApiProductGetProductGroupsRequest("(" + productGroup.Number +
                                                                                         ") " + productGroup.Name));
            // A null result means the group is not on the server yet, so it is created and then
            // fetched again.
            if (groups == null)
            {
                // If creating the group fails, a ServerConnectionException is thrown. It travels
                // out through the enumeration in LoadProductsToTallavan and ends in its catch,
                // which shows the no-connection popup.
                if (!uploader.PostProductGroups(new ApiProductPostProductGroupRequest { GroupName = "(" + productGroup.Number + ") " + productGroup.Name }))
                    throw new ServerConnectionException("Connection failed");
                groups = uploader.GetProductGroups(new ApiProductGetProductGroupsRequest("(" + productGroup.Number +
                                                                                         ") " + productGroup.Name));
            }
            if (products != null)
            {
                // Products in this group go under the first server group that matches the name.
                SendProductsToTallavan(products, groups[0]);
            }
            // The parent group is yielded before its children, so the results come out in
            // pre-order.
            yield return tallavanGroup;

            // Получим список групп прдуктов
            var childGroups = productGroup.TryGetChildGroups();

            // Если их нет выйдем из метода
            if (childGroups == null || !childGroups.Any())
                yield break;

            // Иначе рекрсивно получим список групп продуктов
            foreach (var group in childGroups)
                foreach (var subGroup in GetAndAddGroupsTree(group))
                    yield return subGroup;
        }

        /// <summary>
        /// Пересохранение продуктов ИИКО в TALLAVAN
        /// </summary>
        /// <param name="obj">Вьюменеджер Ресто</param>
        private void LoadProductsToTallavan((IViewManager, IReceiptPrinter) obj)
        {
            // Progress text shown to the user while the menu is read and uploaded.
            obj.Item1.ChangeProgressBarMessage(Resources.Language.LoadProductsToTallavan_GetDataFromIiko);
            // Список групп категорий продуктов в меню Iiko
            List<TallavanGroups> groupsTreeList = new List<TallavanGroups>
            {
                new TallavanGroups(0, Settings.Default.FirstLevelMenu)
            };

            var hierarchicalMenu = PluginContext.Operations.GetHierarchicalMenu();
            try
            {
                // With no product groups in the menu, nothing is uploaded, not even the top-level
                // products.
                if (hierarchicalMenu.ProductGroups != null && hierarchicalMenu.ProductGroups.Any())
                {
                    foreach (IProductGroup category in hierarchicalMenu.ProductGroups)
                    {
                        // AddRange enumerates the iterator, and that enumeration creates the
                        // groups and uploads their products.
                        groupsTreeList.AddRange(
                            GetAndAddGroupsTree(category)
                        );
                    }

                    // Первый запрос групп меню
                    List<ListProductGroup> groups = uploader.GetProductGroups(new ApiProductGetProductGroupsRequest(Settings.Default.FirstLevelMenu));
                    // Если не нашли, то добавить
                    if (groups == null)
                    {
                        // Only the second lookup is checked; if it still returns null, the
                        // exception below is thrown.
                        uploader.PostProductGroups(new ApiProductPostProductGroupRequest { GroupName = Settings.Default.FirstLevelMenu });
                        // и второй запрос групп меню
                        groups = uploader.GetProductGroups(new ApiProductGetProductGroupsRequest(Settings.Default.FirstLevelMenu));
                    }

                    if (groups == null)
                    {
                        throw new Exception("Group not received from Tallavan.");
                    }

                    if (hierarchicalMenu.Products != null && hierarchicalMenu.Products.Any())
                    {
                        // Top-level menu products are put under the settings group, after all
                        // subgroups have been processed.
                        SendProductsToTallavan(hierarchicalMenu.Products, groups[0]);
                    }
                }
            }
            catch (Exception e)
            {
                // Every exception, including the ServerConnectionException from group and product
                // uploads, ends in this catch. Earlier uploads are not undone.
                obj.Item1.ShowErrorPopup(Resources.Language.LoadProductsToTallavan_NoConnection);
                PluginContext.Log.Error("LoadProductsToTallavan", e);
            }
        }
        /// <summary>
        /// Метод, который отправляет продукты ИИКО в Tallavan. 
        /// Перед отправкой продукта - проверится его наличие в меню текущего терминала.
        /// </summary>
        /// <param name="products">Список продуктов</param>
        /// <param name="tallavanGroup">Группа продуктов Tallavan</param>
        private void SendProductsToTallavan(IReadOnlyList<IProduct> products, ListProductGroup tallavanGroup)
        {
            // All qualifying products are gathered into one request, so one server call is made
            // per call of this method.
            var productForSend = new ApiProductPostRequest();
            var terminalsGroup = PluginContext.Operations.GetHostTerminalsGroup();
            foreach (var iikoProduct in products)
            {
                // Получение списка секций с известными идентификаторами, в которых размещён продукт
                var iikoProductSections = PluginContext.Operations.GetIncludedInMenuSectionsByProduct(iikoProduct);
                bool inTerminalsGroup = false;
                // A product counts if at least one of its menu sections belongs to the host
                // terminal's group. For example, with three products where only one has such a
                // section, one item is posted.
                foreach (var iikoProductSection in iikoProductSections)
                {
                    if (iikoProductSection.TerminalsGroup.Id != terminalsGroup.Id)
                    {
                        continue;
                    }
                    inTerminalsGroup = true;
                    break;
                }
                if (inTerminalsGroup == false)
                {
                    continue;
                }
                productForSend.ProductsList.Add(new ProductsList
                {
                    Description = iikoProduct.Name,
                    GroupId = tallavanGroup.GroupId,
                    GroupName = tallavanGroup.GroupName,
                    Price = iikoProduct.Price,
                    ProductCode = iikoProduct.Number
                });
            }
            // An empty list skips the server call, so a group without products sold on this
            // terminal uploads nothing and throws nothing.
            if (productForSend.ProductsList.Any() && !uploader.PostProducts(productForSend))
            {
                throw new ServerConnectionException("Products not load to Tallavan. No connection with server.");
            }
        }
        #endregion

        #region Подписки

        private void NavigatingToPaymentScreenSubscribe((IOrder, IPointOfSale, IOperationService, IViewManager, INavigatingToPaymentScreenOperationContext) obj)
        {
            // Voucher work runs only when this order has stored vouchers; the gift card clearing
            // below runs in every case.
            List<Vouchers> vouchers = PluginHelpers.TallavanStorage.GetAllVouchersInOrder(obj.Item1.Id);
            if (vouchers != null && vouchers.Any())
            {

                if (MenuHelper.GetOtherDiscounts(obj.Item1))
                {
                    obj.Item4.ShowErrorPopup(_tallavanDiscountProcessor.PaymentSystemName + "\n" + Resources.Language.TallavanLoyalty_NavigatingToPaymentScreenSubscribe_WhenYouUseLoyaltyOtherDiscountProhibited);
                    // Throwing ends the handler here, so nothing below runs and gift cards are not
                    // cleared on this path.
                    throw new OperationCanceledException();
                }

                obj.Item4.ChangeProgressBarMessage(Resources.Language.NavigatingToPaymentScreenSubscribe_WorkingWithVouchers);
                foreach (Vouchers voucher in vouchers)
                {

                    // A voucher that was already redeemed is reverted first, so that it can be
                    // redeemed again below against the order as it is now.
                    if (!string.IsNullOrEmpty(voucher.RedemptionID))
                    {
                        var revert = uploader.RevertBasketBenefitRedemption(voucher.RedemptionID);
                        if (revert != null && revert.Response)
                        {
                            PluginContext.Log.Info($"TallavanLoyalty.NavigatingToPaymentScreenSubscribe :: Order : {obj.Item1.Id} voucher {voucher.Voucher} reverted.");
                        }
                        else
                        {
                            obj.Item4.ShowErrorPopup(PluginHelpers.FrontName + "\n" + string.Format(Resources.Language.TallavanLoyalty_NavigatingToPaymentScreenSubscribe_Voucher0CantbeCanceledOperationHalted, voucher.Voucher));
                            PluginContext.Log.Error($"TallavanLoyalty.NavigatingToPaymentScreenSubscribe :: Order : {obj.Item1.Id} voucher {voucher.Voucher} not reverted.");
                            // Stops at the first voucher that cannot be reverted. Vouchers
                            // processed earlier in the loop keep their new redemptions.
                            throw new OperationCanceledException();
                        }
                    }
                    // The customer id stays null when no client is linked to the voucher.
                    long? customerId = null;
                    if (voucher.Clients != null)
                        customerId = voucher.Clients.CustomerId;

                    var request =
                        PluginHelpers.PrepareBasket(obj.Item1.Id, voucher.Voucher, customerId, uploader.LocationID);
                    var response = uploader.PostBasketRedeemBenefit(request);

                    if (response == null || !response.Response) //отменим применение ваучера
                    {
                        // The voucher is removed from storage and the sum is recalculated before
                        // throwing, so the order no longer shows the rejected voucher.
                        PluginHelpers.TallavanStorage.DeleteVoucher(obj.Item1.Id, voucher.Voucher);
                        obj.Item4.ShowErrorPopup(PluginHelpers.FrontName + "\n" + string.Format(Resources.Language.TallavanLoyalty_NavigatingToPaymentScreenSubscribe_VoucherCantBeAppliedNoConditionVoucherDeletedOperationCanceled, voucher.Voucher));
                        PluginHelpers.RecalculateVoucherSum(obj.Item1.Id, obj.Item3);
                        throw new OperationCanceledException();
                    }
                    //обновим данные в БД
                    PluginHelpers.TallavanStorage.UpdateVoucher(response);

                }
                // Recalculated once after every voucher has been redeemed again.
                PluginHelpers.RecalculateVoucherSum(obj.Item1.Id, obj.Item3);
            }

            List<GiftCards> giftCards = PluginHelpers.TallavanStorage.GetGiftCardsInOrder(obj.Item1.Id);
            // Stored gift card links for this order are removed each time the payment screen is
            // opened.
            if (giftCards.Any())
            {
                obj.Item4.ChangeProgressBarMessage(Resources.Language.NavigatingToPaymentScreenSubscribe_RemoveGiftCards);
                foreach (GiftCards card in giftCards)
                {
                    PluginHelpers.TallavanStorage.DeleteGiftCardFromOrder(obj.Item1.Id, card.GiftCard);
                }
            }
        }

        /// <summary>
        /// Переподключение к бекенду
        /// </summary>
        private void ReconnectTallavan((IViewManager, IReceiptPrinter) obj)
        {
            // Same reconnect that the constructor makes at the end of start-up.
            uploader.Reconnect();
        }

        /// <summary>
        /// Переинициализация культуры
        /// </summary>
        /// <param name="culture"></param>
        /// <param name="uiCulture"></param>
        private void ReinitializeCultureSubscribe(CultureInfo culture = null, CultureInfo uiCulture = null)
        {
            // Only when both arguments are null are the values read from the terminal settings,
            // with separate culture and UI culture.
            if (culture == null && uiCulture == null)
            {
                var settings = PluginContext.Operations.GetHostTerminalSettings();
                culture = settings.Culture;
                uiCulture = settings.UICulture;
            }

            // Sets the calling thread and the default for threads created later.
            CultureInfo.CurrentCulture = culture;
            CultureInfo.CurrentUICulture = uiCulture;

            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = uiCulture;
        }

        private void ScreenChangedSubscribe(IScreen screen)
        {
            // Runs only when the order edit screen is shown; any other screen is ignored.
            if (screen is IOrderEditScreen)
            {
                PluginContext.Operations.TryEditCurrentOrder(order =>
                {
                    var client = MenuHelper.GetClientFromOrder(order.Item1);

                    if (client != null)
                    {
                        var reservationCode = MenuHelper.GetPointsReservationCodeFromOrder(order.Item1, client.CustomerId);
                        // Only positive codes are cancelled; zero or less means nothing to cancel.
                        if (reservationCode > 0)
                        {
                            // The code is removed from the order only after the server confirms
                            // the cancellation. On failure it stays, and the next visit to the
                            // screen tries again.
                            if (uploader.LoyaltyCancelReservePoints(reservationCode))
                            {
                                MenuHelper.DeletePointsReservationCodeFromOrder(order.Item1, client.CustomerId);
                                PluginContext.Log.Info(
                                    $"ScreenChangedSubscribe.TryEditCurrentOrder :: Remove reservation code {reservationCode} from order #{order.Item1.Number} ({order.Item1.Id}) completed.");
                            }
                            else
                            {
                                PluginContext.Log.Warn(
                                    $"ScreenChangedSubscribe.TryEditCurrentOrder :: Remove reservation code {reservationCode} from order #{order.Item1.Number} ({order.Item1.Id}) not completed.");
                            }
                        }
                    }
                });
            }
        }

        #endregion
    }
}
