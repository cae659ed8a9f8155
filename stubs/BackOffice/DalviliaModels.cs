// Stands in for the back-office services the app talks to: the records the Dalvilia POS API
// stand-in keeps. Property names map to the API's snake_case names (StockLocationId ->
// "stock_location_id"); values are strings as the API sends them, ids included.
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace BackOffice;

/// <summary>The whole seed file (Seed/dalvilia.json).</summary>
public sealed class DalviliaSeed
{
    /// <summary>OAuth clients the token endpoint accepts.</summary>
    public List<DvClient> Clients { get; set; } = new();
    /// <summary>System-wide entity types (GET /entity_types).</summary>
    public List<DvEntityType> EntityTypes { get; set; } = new();
    /// <summary>One per master user, with everything that belongs to it.</summary>
    public List<DvAccount> Accounts { get; set; } = new();
}

public sealed class DvClient
{
    public string ClientId { get; set; } = "";
    public List<string> ClientSecrets { get; set; } = new();
}

public sealed class DvEntityType
{
    public string Id { get; set; } = "";
    public string Context { get; set; } = "";
    public string Label { get; set; } = "";
    public string? Description { get; set; }
    public string? Parent { get; set; }
}

/// <summary>A master user and all its data (tenant). Lists are plain and public so later parts
/// can add endpoints over them; take <see cref="DalviliaState.Sync"/> around any access.</summary>
public sealed class DvAccount
{
    public string Password { get; set; } = "";
    public string DisplayName { get; set; } = "";
    /// <summary>Zone of the account's relative seed times (shops carry their own).</summary>
    public string Timezone { get; set; } = "Europe/Oslo";
    public DvMasterUser MasterUser { get; set; } = new();
    public List<DvConfiguration> Configurations { get; set; } = new();
    public List<DvPriceRegion> PriceRegions { get; set; } = new();
    public List<DvShop> Shops { get; set; } = new();
    public List<DvStockLocation> StockLocations { get; set; } = new();
    public List<DvUser> Users { get; set; } = new();
    public List<DvSupplier> Suppliers { get; set; } = new();
    public List<DvCategory> Categories { get; set; } = new();
    public List<DvProduct> Products { get; set; } = new();
    /// <summary>Products taken out of the catalogue (GET /deleted_products).</summary>
    public List<DvDeletedProduct> DeletedProducts { get; set; } = new();
    public List<DvStock> Stock { get; set; } = new();
    public List<DvReasonCode> ReasonCodes { get; set; } = new();
    public List<DvStockEvent> StockEvents { get; set; } = new();
    public List<DvOpenCount> OpenCounts { get; set; } = new();
    public List<DvPurchaseOrder> PurchaseOrders { get; set; } = new();
    public List<DvSale> Sales { get; set; } = new();
    public List<DvTicketEvent> TicketEvents { get; set; } = new();
    public List<DvTicketType> TicketTypes { get; set; } = new();
    public List<DvTicket> Tickets { get; set; } = new();

    [JsonIgnore] public string Id => MasterUser.Id;
    [JsonIgnore] public string Identifier => MasterUser.Identifier;
}

/// <summary>GET /master_users row (Utilities.Masteruser).</summary>
public sealed class DvMasterUser
{
    public string Id { get; set; } = "";
    public string? Email { get; set; }
    public string? CompanyName { get; set; }
    public string? Language { get; set; }
    public string? MerchantGroup { get; set; }
    public string? ReceiptTextHeader { get; set; }
    public string? ReceiptTextFooter { get; set; }
    public string? PriceRegionId { get; set; }
    /// <summary>The master user's login name (password grant username / sub-user identifier).</summary>
    public string Identifier { get; set; } = "";
    public string? Currency { get; set; }
    public string? ClientSettingsId { get; set; }
    public string? CountryCode { get; set; }
    public string? Cvr { get; set; }
    public string? PhoneNumber { get; set; }
    public string? StreetName { get; set; }
    public string? Zipcode { get; set; }
    public string? City { get; set; }
    public string? ContactPerson { get; set; }
    public string? AcceptedTerms { get; set; }
    public string? MerchantGroupId { get; set; }
    public string? DistributorId { get; set; }
    public string? IsDistributor { get; set; }
    public JsonNode? Distributor { get; set; }
}

/// <summary>GET /configurations row (Utilities.Configuration).</summary>
public sealed class DvConfiguration
{
    public string Id { get; set; } = "";
    public string? Label { get; set; }
    public string Identifier { get; set; } = "";
    public string? Value { get; set; }
    public string? IsInternal { get; set; } = "0";
    public string? IsMulti { get; set; } = "0";
    public string? UpdateTime { get; set; }
    public string? DefaultValue { get; set; }
    public string? Comment { get; set; }
    public string? ConfigurationValueType { get; set; }
}

public sealed class DvPriceRegion
{
    public string Id { get; set; } = "";
    public string Name { get; set; } = "";
    public string? Currency { get; set; }
}

/// <summary>GET /shops row (CheckPoint.Store / Utilities.Shop).</summary>
public sealed class DvShop
{
    public string Id { get; set; } = "";
    public string Name { get; set; } = "";
    public string? PriceRegionId { get; set; }
    public string StockLocationId { get; set; } = "";
    public string? Address { get; set; }
    public string? Zipcode { get; set; }
    public string? City { get; set; }
    public string? Country { get; set; }
    /// <summary>IANA zone id, e.g. Europe/Oslo (the app saves it as ShopTimeZone).</summary>
    public string Timezone { get; set; } = "Europe/Oslo";
    public string? Image { get; set; }
    public string? CreateTime { get; set; }
    public List<string> Registers { get; set; } = new();
}

/// <summary>GET /stock_locations row (Utilities.StockLocation).</summary>
public sealed class DvStockLocation
{
    public string Id { get; set; } = "";
    public string Name { get; set; } = "";
    public string? Country { get; set; }
    public string? City { get; set; }
    public string? Zipcode { get; set; }
    public string? Address { get; set; }
    public string? Lat { get; set; }
    public string? Lng { get; set; }
    /// <summary>"1" marks a central warehouse others may order/request from.</summary>
    public string AllowOrdering { get; set; } = "0";
}

/// <summary>GET /users row (Utilities.User). <see cref="Password"/> is never sent.</summary>
public sealed class DvUser
{
    public string Id { get; set; } = "";
    public string? RoleId { get; set; }
    /// <summary>Entity type id: 793 POS user, 1020 POS manager, 1021 back-office sub-user.</summary>
    public string TypeId { get; set; } = "";
    public string? Email { get; set; }
    public string? FullName { get; set; }
    public string? Pincode { get; set; }
    public string? Image { get; set; }
    public string? Address { get; set; }
    public string? ZipCode { get; set; }
    public string? City { get; set; }
    public string? Country { get; set; }
    public string? Language { get; set; }
    public string? LoginSku { get; set; }
    public string? UserNumber { get; set; }
    public string Active { get; set; } = "1";
    public string? SelfCheckout { get; set; } = "0";
    /// <summary>Shop ids the user is limited to; empty = every shop.</summary>
    public List<string> Shops { get; set; } = new();
    /// <summary>Back-office login name of a sub-user (null for a POS-only user).</summary>
    public string? Username { get; set; }
    /// <summary>Back-office password of a sub-user; kept here only, never sent.</summary>
    public string? Password { get; set; }
}

public sealed class DvSupplier
{
    public string Id { get; set; } = "";
    public string Name { get; set; } = "";
    public string? Cvr { get; set; }
    public string? Email { get; set; }
    public string? Phone { get; set; }
    public string? Address { get; set; }
    public string? ContactPerson { get; set; }
}

public sealed class DvCategory
{
    public string Id { get; set; } = "";
    public string Name { get; set; } = "";
}

/// <summary>A catalogue product. <c>Sku</c> is its barcode; each variant has its own sku.</summary>
public sealed class DvProduct
{
    public string Id { get; set; } = "";
    public string Name { get; set; } = "";
    public string? Description { get; set; }
    public string? Image { get; set; }
    public string? Sku { get; set; }
    public string? Active { get; set; } = "1";
    /// <summary>Product type; a ticket product is one whose id a ticket type names.</summary>
    public string? TypeId { get; set; }
    public string? SupplierId { get; set; }
    public string? SupplierReferenceId { get; set; }
    /// <summary>Prices: one row per price region (and price type); amounts in minor units.</summary>
    public List<DvProductData> ProductData { get; set; } = new();
    /// <summary>Category ids (see <see cref="DvAccount.Categories"/>).</summary>
    public List<string> ProductCategories { get; set; } = new();
    /// <summary>Shop ids the product is sold in; empty = all.</summary>
    public List<string> Shops { get; set; } = new();
    public List<DvProductVariant> ProductVariants { get; set; } = new();
    /// <summary>Key/value attributes, e.g. exclude_from_ordering_suggestion, unit_id_base, unit_id_actual, unit_amount.</summary>
    public List<Dictionary<string, string>> Attributes { get; set; } = new();
    public List<string> ProductImages { get; set; } = new();
    /// <summary>Unix seconds of the last change to the product (name, prices, ...); null = not since it was created.</summary>
    public string? UpdateTime { get; set; }
}

/// <summary>A product deleted from the catalogue, and when.</summary>
public sealed class DvDeletedProduct
{
    public string Id { get; set; } = "";
    public string? Name { get; set; }
    /// <summary>Unix seconds.</summary>
    public string DeleteTime { get; set; } = "";
}

public sealed class DvProductData
{
    public string Id { get; set; } = "";
    /// <summary>null or 523 = the sales price, 524 = dine-in price, 525 = take-away price.</summary>
    public string? TypeId { get; set; }
    public string? RetailPrice { get; set; }
    public string? CostPrice { get; set; }
    public string? OriginalPrice { get; set; }
    public string? ProductId { get; set; }
    public string? ProductVariantId { get; set; }
    public string? PriceRegionId { get; set; }
    public string? VatRateId { get; set; }
    public string? Weekcover { get; set; }
    public string? VariablePrice { get; set; } = "0";
    public string? UnitId { get; set; } = "pc";
}

public sealed class DvProductVariant
{
    public string Id { get; set; } = "";
    public string? ProductId { get; set; }
    public string? ProductVariantName { get; set; }
    public string? Sku { get; set; }
    public string? SupplierReferenceId { get; set; }
    public List<DvProductData> ProductData { get; set; } = new();
    public List<Dictionary<string, string>> Attributes { get; set; } = new();
}

/// <summary>Stock of one product (variant) at one stock location; quantities as "12.000".</summary>
public sealed class DvStock
{
    public string StockLocationId { get; set; } = "";
    public string ProductId { get; set; } = "";
    public string? ProductVariantId { get; set; }
    public string CurrentStock { get; set; } = "0.000";
    public string? MinStock { get; set; }
    public string? MaxStock { get; set; }
    public string? Shelf { get; set; }
}

/// <summary>Reason code (CheckPoint.DalviliaReasonCode); <c>IsSystemic</c> is a number there.</summary>
public sealed class DvReasonCode
{
    public string Id { get; set; } = "";
    public string Name { get; set; } = "";
    /// <summary>784 positive, 785 negative, 786 neutral (entity types ReasonCode.ReasonCode.*).</summary>
    public string TypeId { get; set; } = "";
    public int IsSystemic { get; set; }
}

/// <summary>GET /stock_events row (Utilities.StringStockEvent).</summary>
public sealed class DvStockEvent
{
    public string Id { get; set; } = "";
    /// <summary>100 add, 101 remove, 102 count, 103 order-add (return), 104 order-remove (sale).</summary>
    public string TypeId { get; set; } = "";
    public string? Description { get; set; }
    /// <summary>Unix seconds.</summary>
    public string Timestamp { get; set; } = "";
    public string? ReferenceId { get; set; }
    public string? ReasonCodeId { get; set; }
    public string StockLocationId { get; set; } = "";
    public string? UserId { get; set; }
    public List<DvStockEventLine> StockEventLines { get; set; } = new();
}

public sealed class DvStockEventLine
{
    public string Id { get; set; } = "";
    public string DeltaQuantity { get; set; } = "0.000";
    public string CurrentQuantity { get; set; } = "0.000";
    public string? ProductId { get; set; }
    public string? ProductVariantId { get; set; }
    public string? Name { get; set; }
    public string? Sku { get; set; }
}

/// <summary>An open stock count (Utilities.OpenCount).</summary>
public sealed class DvOpenCount
{
    public string Id { get; set; } = "";
    public string? ShopId { get; set; }
    public string StockLocationId { get; set; } = "";
    /// <summary>110 full count, 111 partial count (entity types StockCount.StockCount.*).</summary>
    public string? TypeId { get; set; }
    /// <summary>"open" until it is completed, then "completed".</summary>
    public string Status { get; set; } = "open";
    public string? Currency { get; set; }
    public string? ValueOfAdjustedStock { get; set; }
    public string? ValueOfPreviousStock { get; set; }
    public string? Timestamp { get; set; }
    public string? IsBlindCount { get; set; } = "0";
    public List<DvOpenCountLine> LineItems { get; set; } = new();
}

public sealed class DvOpenCountLine
{
    public string Id { get; set; } = "";
    public string? ProductId { get; set; }
    public string? ProductVariantId { get; set; }
    public string? UserId { get; set; }
    public string? Name { get; set; }
    public string? Stock { get; set; }
    public string? Counted { get; set; }
    public int LineIndex { get; set; }
    public string? CostPrice { get; set; }
}

/// <summary>A purchase order (Utilities.PurchaseOrder / PurchaseOrderWithProducts, lines without product).</summary>
public sealed class DvPurchaseOrder
{
    public string Id { get; set; } = "";
    public string? Name { get; set; }
    public string? Email { get; set; }
    public string? RevisionNumber { get; set; }
    /// <summary>0 draft, 1 sent (open for receiving), 3 received.</summary>
    public string Status { get; set; } = "0";
    public string? SupplierId { get; set; }
    public string? StockLocationId { get; set; }
    public string? ShopId { get; set; }
    public string? ExpectedDeliveryTime { get; set; }
    public string? DeliveryTime { get; set; }
    public string? DeliveryType { get; set; }
    public string? InvoiceTime { get; set; }
    public string? InvoiceReference { get; set; }
    public List<DvPurchaseOrderLine> LineItems { get; set; } = new();
}

public sealed class DvPurchaseOrderLine
{
    public string Id { get; set; } = "";
    public string? PurchaseOrderId { get; set; }
    public string? ProductId { get; set; }
    public string? ProductVariantId { get; set; }
    public string? RequestedQuantity { get; set; }
    public string? ReceivedQuantity { get; set; }
    public string? UnitId { get; set; }
    public string? CostPrice { get; set; }
}

/// <summary>A completed sale (order); GET /turnover is computed from these.</summary>
public sealed class DvSale
{
    public string Id { get; set; } = "";
    public string ShopId { get; set; } = "";
    /// <summary>Unix seconds.</summary>
    public string Timestamp { get; set; } = "";
    public string? UserId { get; set; }
    public string? Email { get; set; }
    public List<DvSaleLine> Lines { get; set; } = new();

    /// <summary>Sum of the lines, minor units.</summary>
    [JsonIgnore] public long Total => Lines.Sum(l => (long)l.Quantity * l.UnitPrice);
    [JsonIgnore] public long UnixTime => long.TryParse(Timestamp, out long t) ? t : 0;
}

public sealed class DvSaleLine
{
    public string Id { get; set; } = "";
    public string? ProductId { get; set; }
    public string? ProductVariantId { get; set; }
    public int Quantity { get; set; } = 1;
    /// <summary>Price of one unit, minor units.</summary>
    public int UnitPrice { get; set; }
}

/// <summary>A ticket event (Utilities.TicketEvent); dates are Unix seconds, end_date may be null.</summary>
public sealed class DvTicketEvent
{
    public string Id { get; set; } = "";
    public string Name { get; set; } = "";
    public string? Description { get; set; }
    public string? StartDate { get; set; }
    public string? EndDate { get; set; }
    /// <summary>"1" lets a checked-in ticket be used again.</summary>
    public string AllowRejoin { get; set; } = "0";
    public List<DvSession> Sessions { get; set; } = new();
}

public sealed class DvSession
{
    public string Id { get; set; } = "";
    public string? TicketEventId { get; set; }
    public string Name { get; set; } = "";
    public string? SequenceNumber { get; set; }
    public string? StartDate { get; set; }
    public string? EndDate { get; set; }
    public string IsActive { get; set; } = "1";
}

public sealed class DvTicketType
{
    public string Id { get; set; } = "";
    public string ProductId { get; set; } = "";
    public string TicketEventId { get; set; } = "";
    public string Name { get; set; } = "";
    public string? MaxTicketsCount { get; set; }
    /// <summary>Seconds a ticket stays valid after purchase.</summary>
    public string? ExpireInterval { get; set; }
    /// <summary>"1": the ticket is good for every session of the event.</summary>
    public string AllowAllSessions { get; set; } = "0";
}

/// <summary>A sold ticket. <c>IsActive</c> "1" = checked in (scanned).</summary>
public sealed class DvTicket
{
    public string Id { get; set; } = "";
    /// <summary>The sale (DvSale id) it was bought in.</summary>
    public string? OrderId { get; set; }
    public string? OrderLineItemId { get; set; }
    public string? TicketEventSessionId { get; set; }
    public string? TicketEventId { get; set; }
    public string? TicketTypeId { get; set; }
    public string? ProductId { get; set; }
    public string? ProductVariantId { get; set; }
    public string IsActive { get; set; } = "0";
    /// <summary>Unix seconds.</summary>
    public string? ExpireTime { get; set; }
    public string? Email { get; set; }
}
