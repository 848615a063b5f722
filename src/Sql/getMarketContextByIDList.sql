SELECT id AS Id, story
FROM market_context
WHERE id = ANY(@Ids)
