SELECT t.scid, t.name, t.tenant_size
FROM sale_tenant t
JOIN sale s ON s.scid = t.scid
WHERE s.id = ANY(@Ids)
